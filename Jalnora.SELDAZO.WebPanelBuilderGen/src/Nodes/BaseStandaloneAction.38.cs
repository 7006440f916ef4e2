/*
 * Supplies the designer rules for a standalone action node: default values for its properties,
 * which properties are shown, which values are accepted, and the variables it generates. Each rule
 * method switches on a property name and reads the node's own property bag, its parent nodes, or
 * the web panel designer settings of its Part. Names a method does not handle raise a
 * WebPanelDesignerException instead of getting a fallback. The class attributes declare the
 * subroutines, events, variable and link control tied to the action, using name patterns that
 * contain {InternalName}.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Partitions;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Errors;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Core.Helpers.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Utils.Object;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Freestyle;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormManagers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// <p>Represents a base standAlone action.</p>
	/// Kb-Version: 13.0.2
	/// </summary>
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Page, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Page, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Link, ControlVisibilityType_Enum.Page, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Page, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region GetDefaultValue
		/// <summary>
		/// Every handled name sets value and returns true, so the return value never reports a
		/// missing default; unknown names throw instead.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Cases return from inside the switch, so only unmatched names reach the throw after
			// it.
			switch (propertyName)
			{
				case "Caption":
				{
					// Inserts a space wherever a lowercase letter is followed by an uppercase one.
					// For example, "SaveRecord" becomes "Save Record", while "XMLData" stays
					// unchanged because no lowercase letter comes before an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				}
				case "Tooltip":
				{
					// A tooltip is derived from the internal name only for image actions; any
					// other type defaults to an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				}
				case "ActivityLogValue":
				{
					// Enter events default to no activity logging; all other events take the
					// activity log setting of the owning KB object.
					value = (this.EventType == EventTypeEnum.Enter) ? LanviRa.Utils.ActivityLogValue.None : ActivityLogProperties.ActivityLogValue.GetValue((IPropertyBag)this.Part.KBObject);
					return true;
				}
				case "ActivityLogDefaultItems":
				{
					// Inside a grid the log defaults to the row keys; elsewhere it defaults to the
					// user name of the action.
					if (GetContainerGrid(this) != null)
						value = LanviRa.Utils.ActivityLogDefaultItems.GridRowKeys;
					else
						value = LanviRa.Utils.ActivityLogDefaultItems.ActionUserName;
					return true;
				}
				case "ErrorSelectMoreThanOneLineMessage":
				{
					// This and the other settings-based defaults read the current values from the
					// WebPanelDesignerSettings of the Part.
					WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;
				}
				case "ErrorNoSelectLineMessage":
				{
					WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;
				}
				case "ConfirmMessage":
				{
					WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;
				}
				case "TransactionName":
				{
					// The transaction name defaults to whatever the EntityName property holds.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				}
				case "RowSelectionScope":
				{
					WebPanelDesignerSettings settings = this.Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
				}
				case "AlternateText":
				{
					// Same rule as Tooltip: only image actions get alternate text built from the
					// internal name.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				}
				case "DisableType":
				{
					// What we're doing is that for columns only, we set the DisableType property to Disable.
					if (this.ParentNode is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				}
				default:
				{
					break;
				}
			}
			// Reached only for names that no case handles.
			throw new WebPanelDesignerException(string.Format(Messages.UnimplementedDefaultValue, propertyName, this.Name));
		}
		#endregion

		#region IsVisibleProperty
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The owning ActionsNode may be the direct parent or the grandparent; if neither is
			// one, actionNode stays null and the Allow* checks below are skipped.
			ActionsNode actionNode = null;
			if (this.ParentNode is ActionsNode)
				actionNode = (ActionsNode)this.ParentNode;
			else if (this.ParentNode.ParentNode is ActionsNode)
				actionNode = (ActionsNode)this.ParentNode.ParentNode;
			switch (propertyName)
			{
				case "Caption":
				{
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);
				}
				case "Tooltip":
				{
					// When the actions node allows tooltips they are always shown; otherwise they
					// are hidden only when the parent is a ComboNode.
					if (actionNode != null && actionNode.AllowTooltips)
						return true;
					return !(this.ParentNode is ComboNode);
				}
				case "Image":
				{
					// Images are shown for every action when the actions node allows them;
					// otherwise only for actions of the Image type.
					if (actionNode != null && actionNode.AllowImages)
						return true;
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
				}
				case "DisableType":
				{
					// DisableType is never offered in columns or combos; elsewhere it appears only
					// once a Condition is set.
					if (this.ParentNode is ColumnsNode || this.ParentNode is ComboNode)
						return false;
					return propertyBag.GetPropertyValue<Types.ConditionType>("Condition") != null;
				}
				case "RowSelection":
				{
					return IsStandaloneActionRelatedToGridOrFreestyle;
				}
				case "RowSelectionScope":
				{
					// Scope matters only for Multiple row selection, and only when the root
					// WebFormNode uses a collection.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					return (this.Part.RootNode as WebFormNode).UsesCollection;
				}
				case "ConfirmMessage":
				{
					return ((BaseStandaloneAction.ConfirmTypeEnum)propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None);
				}
				case "GenerateConfirmNoSubroutine":
				{
					// Reads the node's Confirm value rather than the property bag, so only the
					// Conditional type exposes this property.
					return this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional;
				}
				case "AlternateText":
				{
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
				}
				case "DisableImage":
				{
					// DisableImage appears only for an image action that is disabled, not hidden,
					// under a condition whose text is non-empty.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return false;
					var condition = ((Types.ConditionType)propertyBag.GetPropertyValue<Types.ConditionType>("Condition"));
					if (condition == null)
						return false;
					return !string.IsNullOrEmpty(ConditionHelper.GetConditionText(condition));
				}
				case "ErrorNoSelectLineMessage":
				{
					// Shown for any row selection other than None, and only when the action
					// relates to a grid or freestyle.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				}
				case "ErrorSelectMoreThanOneLineMessage":
				{
					// The "more than one line" error applies only to Single selection.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;
				}
				case "ActivityLogValue":
				{
					// Hidden for Enter events, which matches the None default given in
					// GetDefaultValue.
					if (this.EventType == EventTypeEnum.Enter)
						return false;
					return ActivityLogHelper.GetActivityLogValue(propertyBag).IsEnabled();
				}
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
				{
					// Both item properties depend on the node's current ActivityLogValue rather
					// than on the bag being queried.
					return this.ActivityLogValue.DoRequireActionLogAttribute();
				}
				default:
					break;
			}
			throw new WebPanelDesignerException(string.Format(Messages.UnimplementedVisibleProperty, propertyName, this.Name));
		}
		#endregion

		#region IsValid
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "DisableType":
				{
					// A text action set to Disable is accepted only when it has no condition or
					// the condition text is empty. A text action with a real condition must
					// therefore use Hide.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
					{
						var condition = ((Types.ConditionType)propertyBag.GetPropertyValue<Types.ConditionType>("Condition"));
						if (condition == null)
							return true;
						return string.IsNullOrEmpty(ConditionHelper.GetConditionText(condition));
					}
					return true;
				}

				case "Image":
				{
					// Image actions must have an image; other types accept any value, including
					// null.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? (value != null) : true;
				}

				case "DisableImage":
				{
					// This mirrors the DisableImage visibility rule. A disabled image under a
					// non-empty condition requires a value, and every other combination accepts
					// anything.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
					{
						var condition = ((Types.ConditionType)propertyBag.GetPropertyValue<Types.ConditionType>("Condition"));
						if (condition == null)
							return true;
						if (string.IsNullOrEmpty(ConditionHelper.GetConditionText(condition)))
							return true;
						return value != null;
					}
					return true;
				}

				default:
					// Unlike the other two switches, the message here is formatted with the
					// property name only.
					throw new WebPanelDesignerException(string.Format(Messages.UnimplementedIsValid, propertyName));
			}
		}
		#endregion
		#region IMethodsGenerator Members
		/// <summary>
		/// The base action reports that it is not a combo action; being virtual, subclasses can
		/// override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Delegates to GetBaseStandaloneActionVariables, passing the variables part through
			// unchanged.
			return GetBaseStandaloneActionVariables(variablesPart);
		}
		#endregion
	}
}
