/*
 * Supplies per-property behaviour for a standalone action node in the web panel designer, together
 * with the one variable the node generates. GetDefaultValue, IsVisibleProperty and IsValid each
 * switch on the property name. They read sibling values from the property bag passed in, the
 * node's parent chain and the designer's WebPanelDesignerSettings. In all three, a name with no
 * case throws a WebPanelDesignerException built from a localized message, so any property routed
 * here needs a matching case. GetVariables yields an "Activity" variable whose value type follows
 * the designer's activity log flags.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using SELDAZO.Resources;
using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[
	ControlDef("ActionControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Bindable_Standard, "{InternalName}", true),
	MethodDef("SetRowPosition", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.BindableOnly, "'E_SetRowPosition({InternalName})'", true),
	MethodDef("ClickEvent", MethodType_Enum.AttachedHandler, MethodVisibilityType_Enum.BindableOnly, "&{InternalName}_Action.Click", true),
	VariableDef("Activity"),
	MethodDef("UserSub", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Normal, "'U_{InternalName}'", false),
	MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Normal, "'U_ConfirmNo({InternalName})'", false),
	MethodDef("Event", MethodType_Enum.AttachedHandler, MethodVisibilityType_Enum.BindableOnly, "'E_{InternalName}'", true),
	VariableDef("Action", VariableVisibilityType_Enum.BindableOnly, "{InternalName}_Action", true)
	]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every handled name sets value and returns true; the method never returns false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					// Disable applies only when both tests pass: an Image action under a
					// GridColumnsNode gets Disable, while a Text action anywhere, or any action
					// outside grid columns, gets Hide.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && (this.ParentNode is GridColumnsNode))
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;
				case "ConfirmMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LocConfirmMessage;
					return true;
				case "Tooltip":
					// Non-image actions get an empty tooltip. Image actions get InternalName with
					// a space inserted at each lowercase-to-uppercase boundary, so "DeleteRow"
					// becomes "Delete Row" and "HTMLExport" stays unchanged.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ErrorNoSelectLineMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LocNoRowSelected;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LocRowsMoreSelected;
					return true;
				case "RowSelectionScope":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionScope;
					return true;
				case "ActivityLogDefaultItems":
					// A null container grid means the action is not inside a grid, so only item
					// data is logged by default.
					value = (GetContainerGrid(this) == null) ? ActivityLogDefaultItems.OnlyItemData : ActivityLogDefaultItems.OnlyNameAndItem;
					return true;
				case "ActivityLogValue":
					// Enter events never log. Other events derive the value from ActivityLogItems
					// against the designer settings.
					value = (this.EventType == EventTypeEnum.Enter) ? ActivityLogValue.None : this.ActivityLogItems.GetValue(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				case "Caption":
					// Unlike Tooltip and AlternateText, the caption default is the split
					// InternalName for every action type.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					// Mirrors the EntityName value from the same bag.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}

			// Reached only for unhandled names; the message carries both the property name and
			// this node's InternalName.
			throw new WebPanelDesignerException(m_LocWebPanelDesigner.GetString("LocStandaloneActionErrorProperty", propertyName, this.InternalName));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Takes the parent ActionsNode, or failing that the grandparent, or null. Only the
			// Image and Tooltip cases use it.
			ActionsNode _actionsNode = (this.ParentNode is ActionsNode) ? this.ParentNode as ActionsNode : ((this.ParentNode.ParentNode is ActionsNode) ? this.ParentNode.ParentNode as ActionsNode : null);
			switch (propertyName)
			{
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Both log-item properties show only when the activity log value includes
					// LOG_ACTIONS_AND_EVENTS.
					return ActivityLogValue.HasFlag(KBActivityLogValue.LOG_ACTIONS_AND_EVENTS);
				case "ActivityLogValue":
					return this.EventType != EventTypeEnum.Enter && ActivityLogValue.HasFlag(KBActivityLogValue.LOG_ACTIONS_AND_EVENTS);
				case "DisableImage":
					// Needs all three conditions, the same ones IsValid uses to require a
					// DisableImage value.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
						&& !string.IsNullOrEmpty(this.GetConditionText(propertyBag));
				case "DisableType":
					// The checks run in order. Without a condition there is nothing to disable.
					// Column and group parents always hide the property. An ActionsNode parent
					// shows it for any type. Anywhere else, Text actions hide it.
					if (string.IsNullOrWhiteSpace(this.GetConditionText(propertyBag)))
						return false;
					if (this.ParentNode is ColumnsNode)
						return false;
					if (this.ParentNode is ActionGroupNode)
						return false;
					if (this.ParentNode is ActionsNode)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
				case "Image":
					// ShowAsImages on the enclosing ActionsNode exposes Image even when Type is
					// not Image.
					if (_actionsNode != null && _actionsNode.ShowAsImages)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "ErrorNoSelectLineMessage":
					// The no-row message matters only when some row selection is required.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					// The too-many-rows message applies only to Single selection.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					// Scope also depends on the root WebFormNode allowing row selection scope.
					return (this.FormDesignerPart.RootNode as WebFormNode).AllowRowSelectionScope;
				case "ConfirmMessage":
					// This case reads Confirm from the property bag, whereas the next case reads
					// the node's own Confirm property.
					return (propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None);
				case "GenerateConfirmNoSubroutine":
					return (this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional);
				case "Tooltip":
					// ShowTooltips on the enclosing ActionsNode overrides the rule that hides
					// tooltips inside action groups.
					if (_actionsNode != null && _actionsNode.ShowTooltips)
						return true;
					return !(this.ParentNode is ActionGroupNode);
				default:
					throw new WebPanelDesignerException(m_LocWebPanelDesigner.GetString("LocStandaloneActionErrorProperty", propertyName, this.InternalName));
			}
		}

		/// <summary>
		/// Any other name throws. The shown names return false only when a required image value is
		/// null.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An image is required only for Image actions; for other types any value,
					// including null, is valid.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? value != null : true;
				case "DisableType":
					return true;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return true;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return true;
					// With no condition text the action is never disabled, so no disabled image is
					// needed.
					return string.IsNullOrEmpty(this.GetConditionText(propertyBag)) ? true : value != null;
			}

			// Unlike the other two methods, this message omits InternalName.
			throw new WebPanelDesignerException(m_LocWebPanelDesigner.GetString("LocStandaloneActionErrorProperty", propertyName));
		}

		/// <summary>
		/// Defaults to false; overriding it lets subclasses mark themselves as combo actions.
		/// </summary>
		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}

		#region IVariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The Activity variable becomes an input parameter when the designer's activity log
			// value has HIERARCHIZE_PARAMETERS, and a constant otherwise.
			GeneratorValueType activityValueType = this.FormDesignerPart.GetPropertyValue<KBActivityLogValue>(NodeProperties.ACTIVITY_LOG_VALUE).HasFlag(KBActivityLogValue.HIERARCHIZE_PARAMETERS) ? GeneratorValueType.InParameter : GeneratorValueType.Constant;
			// Exactly one variable is produced, named by GetQualifiedName(null) with an empty
			// initial value.
			yield return new FormVariable("Activity", GetQualifiedName(null), activityValueType, string.Empty);
		}

		#endregion
	}
}
