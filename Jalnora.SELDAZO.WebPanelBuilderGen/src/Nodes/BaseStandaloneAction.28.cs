/*
 * Describes a standalone action node in the web panel designer and drives how its properties
 * behave in the editor. The class attributes declare the variables, action control, events and
 * subroutines the action contributes, each named from the node's InternalName. IsVisibleProperty,
 * GetDefaultValue and IsValid each switch on the property name and read the action's Type,
 * RowSelection, Confirm and DisableType values and its parent node; many defaults come from the
 * root part's WebPanelDesignerSettings. In all three, a name that no case handles throws
 * WebPanelDesignerException, so any new property needs a case in each method that can receive it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Common.Properties.Dialogs;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Models;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The templates embed {InternalName}; for an action named Delete they read Delete,
	/// Delete_Action, &amp;Delete_Action.Click and 'E_Delete'.
	/// </summary>
	[VariableDef( "Activity" )]
	[VariableDef( "Action" , VariableVisibilityType_Enum.Local, "{InternalName}_Action", true )]
	[ControlDef( "ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true )]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true )]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Public members

		#region IVariablesGenerator implementation

		[MethodImpl( MethodImplOptions.NoInlining )]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Yields exactly one variable, rowPosition, with length 4 and 0 decimals, whatever the
			// variables part already holds.
			yield return new FormVariable("rowPosition", variablesPart.Language.N, 4, 0);
		}

		#endregion

		#endregion

		#region Protected Members

		#region Properties

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The action may sit directly under an ActionsNode or one level deeper; actionsNode is
			// null otherwise, and the cases below check for that before reading its flags.
			ActionsNode actionsNode = Parent as ActionsNode ?? Parent.Parent as ActionsNode;

			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Image":
					return (actionsNode != null && actionsNode.ShowImages) || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Tooltip":
					// The tooltip shows when the actions node enables tooltips, or whenever the
					// action is not inside an ActionGroupNode.
					return (actionsNode != null && actionsNode.ShowTooltips) || !(Parent is ActionGroupNode);
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorNoSelectLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// The scope only matters for multiple selection on a paged form; the `as` cast
					// yields null if the root node is not a WebFormNode.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && (GetRootPart().RootNode as WebFormNode).HasPaging;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
				case "DisableType":
					// Without a condition there is nothing to disable, so DisableType stays
					// hidden; it is also hidden under columns or groups.
					if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)) || Parent is ColumnsNode || Parent is ActionGroupNode)
						return false;
					return Parent is ActionsNode || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "DisableImage":
					// Mirrors the IsValid rule for DisableImage: an image action, disabled rather
					// than hidden, with a condition.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable && !string.IsNullOrEmpty(GetConditionText(propertyBag));
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.No;
				case "GenerateConfirmNoSubroutine":
					return Confirm == ConfirmTypeEnum.Conditional;
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return ActivityLogValue != ActivityLogValue.No;
				case "ActivityLogValue":
					// Enter events never offer logging, and other events offer it only when the
					// transaction found through the property bag has activity logging enabled.
					return EventType != EventTypeEnum.Enter && ActivityLogHelper.IsEnabled(ActivityLogHelper.GetTransaction(propertyBag));
			}

			// Reached for any property name without a case.
			throw new WebPanelDesignerException(string.Format(Resources.DesignerMethodErrorString, propertyName, Navigation.GetPartName(this)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// Splits camel case at each lower-to-upper boundary, so "DeleteCustomer"
					// becomes "Delete Customer" and "UserID" becomes "User ID".
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "Tooltip":
					// As with AlternateText, only image actions get a default tooltip; text
					// actions default to an empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;
				case "ErrorNoSelectLineMessage":
					// The settings local is declared here and reused by the later cases, since
					// every case shares one switch scope.
					var settings = ((FormDesignerPart)this.GetRootPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.MsgNoLineSelected;
					return true;
				case "RowSelectionScope":
					settings = ((FormDesignerPart)this.GetRootPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = ((FormDesignerPart)this.GetRootPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.MessageSelectOnlyOneLine;
					return true;
				case "DisableType":
					// A non-text action in grid columns defaults to Disable; every other case
					// defaults to Hide.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "ConfirmMessage":
					settings = ((FormDesignerPart)this.GetRootPart()).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.MsgDoYouWantToDelete;
					return true;
				case "ActivityLogValue":
					// Enter events default to no logging; other events take the configured value
					// for the grid that contains this action.
					value = (EventType == EventTypeEnum.Enter ? ActivityLogValue.No : Settings.GetValue<ActivityLogValue>(GetContainerGrid(this)));
					return true;
				case "ActivityLogDefaultItems":
					// Outside a grid the default logs modified attributes; inside one it logs the
					// before and after image.
					value = GetContainerGrid(this) == null ? ActivityLogDefaultItems.ModifiedAttributes : ActivityLogDefaultItems.BeforeAfterImage;
					return true;
				case "TransactionName":
					// Defaults to the action's EntityName property.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}

			throw new WebPanelDesignerException(string.Format(Resources.DesignerMethodErrorString, propertyName, Navigation.GetPartName(this)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					var type = propertyBag.GetPropertyValue<ActionTypeEnum>("Type");
					// An image is required only when the action is an Image type.
					return type != ActionTypeEnum.Image || value != null;

				case "DisableType":
					return true;

				case "DisableImage":
					type = propertyBag.GetPropertyValue<ActionTypeEnum>("Type");
					// Fails only when all four hold: an image action, DisableType of Disable, a
					// non-empty condition and a null value.
					return type != ActionTypeEnum.Image || DisableTypeEnum.Disable != propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") || string.IsNullOrEmpty(GetConditionText(propertyBag)) || value != null;
			}

			throw new WebPanelDesignerException(string.Format(Resources.DesignerMethodErrorString, propertyName));
		}

		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Defaults to false; subclasses can override it.
				return false;
			}
		}

		#endregion

		#endregion
	}
}
