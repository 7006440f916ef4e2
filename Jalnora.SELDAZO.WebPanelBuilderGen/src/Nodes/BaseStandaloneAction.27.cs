/*
 * Supplies the designer behaviour of a standalone action node: default property values, which
 * properties are shown, checks on image properties, the variables the action adds, and its
 * click-event code. The class attributes declare the generated methods, control and variables,
 * with placeholders filled from the internal name. GetDefaultValue, IsVisibleProperty and IsValid
 * each handle a fixed set of property names and throw a designer exception for any other name.
 * GetVariables yields only when the action is tied to a grid or freestyle and has a transaction
 * name. GenerateClickEventCode returns code only for image or text actions placed directly in
 * layout content.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.WebPanelBuilderGen.Serializers;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Parsers;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework.Environment;

using Jalnora.SELDAZO.Common.CodeParseHelper;

using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InControl,"'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InControl,"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,"&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,"'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,"'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Control, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region IBaseDesignerNode members
		/// <summary>
		/// Each handled name sets value and returns true, so the method returns true or throws.
		/// Several defaults are read from the WebPanelDesignerSettings of the form designer part.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ErrorNoSelectLineMessage":
					WebPanelDesignerSettings xmlSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = xmlSettings.ErrorMessagesProperty;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					WebPanelDesignerSettings moreThanOneLineSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = moreThanOneLineSettings.ErrorSelectMoreThanOneLineMessage;
					return true;
				case "Caption":
					// Inserts a space wherever a lowercase letter is followed by an uppercase one,
					// so an internal name "DeleteCustomer" becomes "Delete Customer". A run of
					// capitals such as "ABC" is left as it is.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Tooltip":
					// Image actions get the spaced internal name as their tooltip; all other types
					// default to an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = String.Empty;
					return true;
				case "ConfirmMessage":
					WebPanelDesignerSettings confirmMessageSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = confirmMessageSettings.ConfirmMessage;
					return true;
				case "DisableType":
					// Disable is the default only for a non-text action whose parent is a
					// GridColumnsNode; every other case defaults to Hide.
					if ((properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text) && (this.Parent is GridColumnsNode))
						value = BaseStandaloneAction.DisableTypeEnum.Disable;
					else
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
					return true;
				case "ActivityLogDefaultItems":
					// An action inside a container grid logs the line's data by default, while an
					// action outside a grid logs the actions.
					if (GetContainerGrid(this) != null)
						value = ActivityLogDefaultItems.ActionLine;
					else
						value = ActivityLogDefaultItems.Actions;
					return true;
				case "TransactionName":
					// By default the transaction is the one named by the EntityName property.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "RowSelectionScope":
					WebPanelDesignerSettings defaultValue = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = defaultValue.RowSelectionActionProperty;
					return true;
				case "ActivityLogValue":
					// Enter-type events default to no activity logging; other events take the
					// activity log value of the model.
					value = EventType == Nodes.BaseStandaloneAction.EventTypeEnum.Enter ? ActivityLogValue.None : Jalnora.Genexus.Common.Model.ActivityLogValue.ActivityLogValueProp.GetValue(FormDesignerPart.Model);
					return true;
			}
			// Reached only for names with no case above; the message includes the node's UDM path.
			throw new WebPanelDesignerException(MessagesHelper.GetMessage("ERR_NODE_DOES_NOT_EXIST_PROPERTY", propertyName, UDMPathIdentifier));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The governing ActionsNode is either the direct parent or the grandparent, for
			// example when the action sits inside a group; otherwise it is null and the "always
			// visible" flags below are not consulted.
			ActionsNode parentActionsNode = (this.Parent is ActionsNode) ? (ActionsNode)this.Parent : this.Parent.Parent as ActionsNode;

			switch (propertyName)
			{
				case "DisableImage":
					// Shown only when all three hold: the type is Image, disabled actions are
					// shown disabled, and a condition text exists.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType")==BaseStandaloneAction.DisableTypeEnum.Disable && !string.IsNullOrEmpty(GetConditionText(propertyBag));
				case "Tooltip":
				{
					// The ActionsNode flag forces the tooltip to show; without it, only actions
					// inside an ActionGroupNode hide it.
					if ((parentActionsNode != null) && parentActionsNode.IsTooltipAlwaysVisible)
						return true;
					else
						return !(this.Parent is ActionGroupNode);
				}
				case "Image":
				{
					if ((parentActionsNode != null) && parentActionsNode.IsImageAlwaysVisible)
						return true;
					else
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				}
				case "AlternateText":
				{
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return true;
					else
						return false; 
				}
				case "Caption":
				{
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return false;
					else
						return true; 
				}
				case "ErrorNoSelectLineMessage":
				{
					// With no row selection there is nothing to warn about; otherwise the message
					// applies only to actions tied to a grid or freestyle.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					else
						return this.IsStandaloneActionRelatedToGridOrFreestyle;
				}
				case "ErrorSelectMoreThanOneLineMessage":
				{
					// The "more than one line" error is relevant only when a single row must be
					// selected.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
						return this.IsStandaloneActionRelatedToGridOrFreestyle;
					else
						return false;
				}
				case "RowSelection" :
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
				{
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
						return GridHelper.SupportsSelectionScope(FormDesignerPart.RootNode as WebFormNode);
					else
						return false;
				}
				case "GenerateConfirmNoSubroutine" :
				// Reads the node's Confirm property, whereas ConfirmMessage below reads Confirm
				// from the property bag.
				return (Confirm == Nodes.BaseStandaloneAction.ConfirmTypeEnum.Conditional);
				case "ConfirmMessage":
					return (propertyBag.GetPropertyValue<Nodes.BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != Nodes.BaseStandaloneAction.ConfirmTypeEnum.None);
				case "DisableType":
				{
					// Checks run in order: no condition hides the property, a ColumnsNode or
					// ActionGroupNode parent hides it, an ActionsNode parent shows it for any
					// type, and in any other case it shows only for non-text actions.
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
						return false;
					if ((this.Parent is ColumnsNode) || (this.Parent is ActionGroupNode))
						return false;
					if (this.Parent is ActionsNode)
						return true;
					if ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text))
						return true;
					else
						return false; 
				}
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
						// Both activity-log item properties depend on whether logging is enabled
						// for the current value.
						return ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
				case "ActivityLogValue":
					// Enter-type events never show the value; otherwise it shows when the value
					// read from the bag allows logging.
					return (EventType == EventTypeEnum.Enter) ? false : ActivityLogHelper.IsActivityLogAvailable(ActivityLogHelper.GetActivityLogValue(propertyBag));
				default:
					throw new WebPanelDesignerException(MessagesHelper.GetMessage("ERR_NODE_DOES_NOT_EXIST_PROPERTY", propertyName, UDMPathIdentifier));
			}
		}

		/// <summary>
		/// Image properties are required only when they would be used; each handled name returns
		/// true when it is not required.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return value != null;
					else
						return true;
				case "DisableImage":
				{
					if ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						&& (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
						&& (!string.IsNullOrEmpty(GetConditionText(propertyBag))))
						return value != null;
					return true;
				}
				case "DisableType":
					return true;
				default:
					throw new WebPanelDesignerException(MessagesHelper.GetMessage("ERR_NODE_DOES_NOT_EXIST_PROPERTY", propertyName));
			}

		}
		#endregion // IBaseDesignerNode members

		#region Utils Methods

		/// <summary>
		/// Defaults to false; derived actions can override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// An iterator, so the transaction lookups run only as the caller enumerates. Nothing is
		/// yielded unless the action relates to a grid or freestyle and has a transaction name.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			if (IsStandaloneActionRelatedToGridOrFreestyle && (!string.IsNullOrEmpty(TransactionName)))
			{

				switch (ActivityLogDefaultItems)
				{
					case ActivityLogDefaultItems.ActionLine:
					{
						// ActionLine mode reads the single transaction named by TransactionName
						// and yields one variable per definition; a missing transaction adds no
						// parameters.
						Transaction transaction = KnowledgeBase.DesignModel.Objects.Get<Transaction>(Transaction.TransactionGuid, TransactionName);

						if (transaction != null)
						{
							foreach (var parameter in transaction.Data.GetDefinitions(false))
							{
								yield return new ParametersDefVariable(parameter, TransactionName);
							}
						}
					} break;
					case ActivityLogDefaultItems.Actions:
					{
						if (((Model as IActionsModel).Actions != null) && ((Model as IActionsModel).Actions.Count > 0))
						{
							// Actions mode looks up a transaction by entity name for each
							// CommandActionBase in the model's actions; a failed lookup gives null
							// and adds an empty list below.
							IEnumerable<Transaction> transactions = (Model as IActionsModel).Actions
															   .OfType<CommandActionBase>()
															   .Select(action => KnowledgeBase.GetObject<Transaction>(action.EntityName));

							var parameters = transactions.SelectMany(
								transaction =>
								{
									if (transaction != null)
									{
										return transaction.Data
															.GetDefinitions(false)
															.Select(parameter => new ParametersDefVariable(parameter, transaction.Name));
									}
									return new List<ParametersDefVariable>();
								}).GroupBy(x => x.AttributeName).Select(x => x.First());

							foreach (var parameter in parameters)
								yield return parameter;

						}
					} break;
					default:
						break;
				}
				// The activity variable follows the parameters in every mode, including the
				// default case that adds no parameters.
				yield return new ActivityVariable(Jalnora.Genexus.Common.Model.ActivityLogValue.ActivityLogValueProp.GetValue(FormDesignerPart.Model));
			}
			yield break;
		}
		#endregion

		#region IMethodsGenerator Members

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Enter events, grouped actions, combo action lists and any parent other than layout
			// content get no click event; returning null means no code is produced.
			if (EventType == Nodes.BaseStandaloneAction.EventTypeEnum.Enter)
				return null;
			if (this.Parent is ActionGroupNode)
				return null;
			if ((this.Parent is ActionsNode) && ((ActionsNode)this.Parent).IsComboActionsNode)
				return null;
			if (!(this.Parent is LayoutContentNode))
				return null;
			if ((Type == ActionTypeEnum.Image) || (Type == ActionTypeEnum.Text))
				return GenerateMainMethodContentForAction();
			return null;
		}
		#endregion
	}

}
