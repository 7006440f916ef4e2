/*
 * Supplies the designer-time behaviour of a standalone action node's properties: a default value,
 * whether the property is visible, and whether a given value is valid. Each of the three methods
 * picks its branch by comparing the property name with fixed strings and throws a
 * WebPanelDesignerException for any name it does not handle. Defaults come from the node's own
 * InternalName, Type and place in the node tree, or from WebPanelDesignerSettings read from the
 * owning FormDesignerPart. Visibility and validity share conditions, so DisableImage is shown and
 * required under the same Type, DisableType and Condition checks. The class attributes declare the
 * methods, variables and control this node describes, each with a name template built from
 * {InternalName}.
 */
using System;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Samename, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Master, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Samename, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		/// <summary>
		/// Every handled name returns true with the default in value; an unhandled name throws
		/// rather than returning false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Caption")
			{
				// The pattern inserts a space wherever a lowercase letter is followed by an
				// uppercase one, so "DeleteCustomer" becomes "Delete Customer". Runs of capitals
				// such as "ABCode" are left unchanged.
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			if (propertyName == "Tooltip")
			{
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				// Only image actions keep the spaced name as their tooltip; every other Type
				// defaults to an empty tooltip.
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					return true;
				}
				else
				{
					value = string.Empty;
					return true;
				}
			}
			if (propertyName == "RowSelectionScope")
			{
				// The cast assumes Part is a FormDesignerPart; any other part type throws
				// InvalidCastException here and in the other settings-based branches below.
				WebPanelDesignerSettings objectDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				value = objectDesignerSettings.RowSelectionScope;
				return true;
			}
			if (propertyName == "ActivityLogValue")
			{
				// Enter events default to no activity logging; other event types take the
				// ActivityLogValue already set on the part's KB object.
				value = EventType == EventTypeEnum.Enter ? LanviRa.Utils.ActivityLogValue.No : ((LanviRa.Utils.Property<LanviRa.Utils.ActivityLogValue>)LanviRa.Utils.ActivityLogProperties.ActivityLogValue).GetValue((IPropertyBag)Part.KBObject);
				return true;
			}
			if (propertyName == "ActivityLogDefaultItems")
			{
				// An action inside a grid defaults to logging the selected rows; an action outside
				// a grid logs the context.
				value = GetContainerGrid(this) == null ? LanviRa.Utils.ActivityLogDefaultItems.Context : LanviRa.Utils.ActivityLogDefaultItems.SelectedRows;
				return true;
			}
			if (propertyName == "ErrorNoSelectLineMessage")
			{
				WebPanelDesignerSettings objectDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				value = objectDesignerSettings.ErrorNoSelectLineMessage;
				return true;
			}
			if (propertyName == "ErrorSelectMoreThanOneLineMessage")
			{
				WebPanelDesignerSettings objectDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				value = objectDesignerSettings.ErrorSelectMoreThanOneLineMessage;
				return true;
			}
			if (propertyName == "ConfirmMessage")
			{
				WebPanelDesignerSettings objectDesignerSettings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				value = objectDesignerSettings.ConfirmMessage;
				return true;
			}
			if (propertyName == "TransactionName")
			{
				// TransactionName has no default of its own and copies the EntityName property.
				value = properties.GetPropertyValue<string>("EntityName");
				return true;
			}
			if (propertyName == "DisableType")
			{
				// Only an action whose direct parent is a GridColumnsNode defaults to Disable;
				// actions anywhere else default to Hide.
				if (!(Parent is GridColumnsNode))
				{
					value = DisableTypeEnum.Hide;
					return true;
				}
				value = DisableTypeEnum.Disable;
				return true;
			}
			if (propertyName == "AlternateText")
			{
				if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					value = string.Empty;
					return true;
				}
				value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}
			throw new WebPanelDesignerException(string.Format(Messages.PB_InvalidPropertyDefaultValue, propertyName, InternalName));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The ActionsNode may be either the direct parent or the grandparent; if it is
			// neither, this is null and the flag checks below are skipped.
			ActionsNode actionsNode = Parent as ActionsNode ?? Parent.Parent as ActionsNode;
			if (propertyName == "DisableType")
			{
				// Column and combo actions never show DisableType; elsewhere it appears only once
				// a Condition is set.
				if (Parent is ColumnsNode || Parent is ComboNode)
				{
					return false;
				}
				return (object)propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
			}
			if (propertyName == "Caption")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
				{
					return false;
				}
				return true;
			}
			if (propertyName == "DisableImage")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					return false;
				}
				if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
				{
					return false;
				}
				ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
				if ((object)condition == null)
				{
					return false;
				}
				// Even with a non-null condition, DisableImage stays hidden if the condition's
				// text is empty.
				return !string.IsNullOrEmpty(condition?.ToString());
			}
			if (propertyName == "AlternateText")
			{
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
			}
			if (propertyName == "Tooltip")
			{
				// The ActionsNode flag forces the tooltip on; without it, only actions inside a
				// combo hide it.
				if (actionsNode != null && actionsNode.IsStandaloneActionTooltipEnabled)
				{
					return true;
				}
				return !(Parent is ComboNode);
			}
			if (propertyName == "Image")
			{
				if (actionsNode != null && actionsNode.IsStandaloneActionImageTypeEnabled)
				{
					return true;
				}
				// As with Tooltip, the ActionsNode flag overrides the Type check.
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
			}
			if (propertyName == "ConfirmMessage")
			{
				if (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None)
				{
					return true;
				}
				return false;
			}
			if (propertyName == "RowSelection")
			{
				return IsStandaloneActionRelatedToGridOrFreestyle;
			}
			if (propertyName == "RowSelectionScope")
			{
				// The scope applies only to multiple selection, and then only if the root web form
				// allows it.
				if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
				{
					return false;
				}
				return IsMultipleSelectionScopeAvailable(Part.RootNode as WebFormNode);
			}
			if (propertyName == "ErrorNoSelectLineMessage")
			{
				// Single and Multiple both show this message, provided the action relates to a
				// grid or freestyle.
				if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
				{
					return false;
				}
				return IsStandaloneActionRelatedToGridOrFreestyle;
			}
			if (propertyName == "ErrorSelectMoreThanOneLineMessage")
			{
				if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
				{
					return false;
				}
				return IsStandaloneActionRelatedToGridOrFreestyle;
			}
			if (propertyName == "ActivityLogValue")
			{
				if (EventType == EventTypeEnum.Enter)
				{
					return false;
				}
				// Enter events never show the log value, matching their default of No in
				// GetDefaultValue.
				return IsActivityLogEnabled(GetActivityLogSettings(propertyBag));
			}
			if (propertyName == "ActivityLogItems" || propertyName == "ActivityLogDefaultItems")
			{
				// This reads the node's current ActivityLogValue instead of a value from
				// propertyBag.
				return IsVisibleActivityLogItems(this.ActivityLogValue);
			}
			throw new WebPanelDesignerException(string.Format(Messages.PB_InvalidPropertyIsVisible, propertyName, InternalName));
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// An Image value is required only when Type is Image; any value, including null, is
			// accepted otherwise.
			if (propertyName == "Image")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					return value != null;
				return true;
			}
			if (propertyName == "DisableImage")
			{
				// These checks follow the same order as the DisableImage visibility rule, so a
				// value is required only when that property is shown.
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
				{
					return true;
				}
				if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
				{
					return true;
				}
				ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
				if ((object)condition == null || string.IsNullOrEmpty(condition?.ToString()))
				{
					return true;
				}
				return value != null;
			}
			if (propertyName == "DisableType")
			{
				// A non-Text action accepts any DisableType; a Text action accepts any value other
				// than Disable without further checks.
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
				{
					return true;
				}
				if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
				{
					return true;
				}
				ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
				return (object)condition == null && string.IsNullOrEmpty(condition?.ToString());
			}
			// Unlike the other two methods, this message is formatted with the property name only.
			throw new WebPanelDesignerException(string.Format(Messages.PB_InvalidPropertyIsValid, propertyName));
		}

		/// <summary>
		/// Virtual; this base class always reports false.
		/// </summary>
		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}
	}
}
