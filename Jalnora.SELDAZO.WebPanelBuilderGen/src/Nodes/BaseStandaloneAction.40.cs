/*
 * Supplies property behaviour for a standalone action node in the web panel designer: default
 * values, property visibility and value validation. Each of the three methods switches on the
 * property name and throws a WebPanelDesignerException for names it does not handle. Defaults come
 * from InternalName, the parent node type, the web panel designer settings on the model part and
 * the activity log settings. Visibility and validity read sibling properties from the passed
 * property bag, so one property often depends on several others. The class attributes declare the
 * variables, control and events generated for each instance, templated by InternalName, and
 * GetVariables adds three fixed variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.Genexus.Common.Parts.WebForm.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Store;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.SettingsSelectors;
using Jalnora.Genexus.Common.Parts.WebForm.Columns;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Designer.Annotations;
using Jalnora.SELDAZO.Common.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Locally, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Locally, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Locally, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Locally, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Globally, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Locally, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Globally, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every handled name sets value and returns true; this method never returns false, because
		/// unknown names throw instead.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Caption":
					// The regex inserts a space wherever a lowercase letter is followed by an
					// uppercase one, so "SaveRecord" becomes "Save Record", while "HTMLExport"
					// stays as it is because no lowercase letter precedes a capital.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "Tooltip":
					// Only image actions get a tooltip derived from the name, since
					// IsVisibleProperty hides their Caption; text actions default to an empty
					// tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					value = string.Empty;
					return true;
				// Follows the same rule as Tooltip: the spaced name for image actions, otherwise
				// an empty string.
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
					else
					{
						value = string.Empty;
					}
					return true;
				case "TransactionName":
					// Defaults to the EntityName property read from the same bag.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				case "DisableType":
					// Actions placed directly under a GridColumnsNode default to Disable; any
					// other parent defaults to Hide.
					if (Parent is GridColumnsNode)
					{
						value = DisableTypeEnum.Disable;
					}
					else
					{
						value = DisableTypeEnum.Hide;
					}
					return true;
				case "RowSelectionScope":
					// Each of the four settings-based defaults casts the model part to
					// FormDesignerPart, so a model part of any other type throws
					// InvalidCastException.
					var rowSelectionSettings = ((FormDesignerPart)this.GetModelPart()).GetSettingsProperties<WebPanelDesignerSettings>();

					value = rowSelectionSettings.DefaultRowSelectionScope;
					return true;
				case "ErrorNoSelectLineMessage":
					var noSelectLineSettings = ((FormDesignerPart)this.GetModelPart()).GetSettingsProperties<WebPanelDesignerSettings>();

					value = noSelectLineSettings.DefaultErrorNoSelectLineMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					var moreThanOneLineSettings = ((FormDesignerPart)this.GetModelPart()).GetSettingsProperties<WebPanelDesignerSettings>();

					value = moreThanOneLineSettings.DefaultErrorSelectMoreThanOneLineMessage;
					return true;
				case "ConfirmMessage":
					var messagesSettings = ((FormDesignerPart)this.GetModelPart()).GetSettingsProperties<WebPanelDesignerSettings>();

					value = messagesSettings.DefaultConfirmMessage;
					return true;
				case "ActivityLogValue":
					// Enter-event actions default to RowIndex; all others take the activity log
					// value configured on the KB object, which is read as an IPropertyBag.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.RowIndex : ActivityLogProperties.ActivityLogValue.GetValue((IPropertyBag)this.GetModelPart().KBObject);
					return true;
				case "ActivityLogDefaultItems":
					// Actions inside a grid, where GetContainerGrid finds one, default to logging
					// Link items; actions outside a grid default to None.
					if (GetContainerGrid(this) != null)
					{
						value = ActivityLogDefaultItems.Link;
					}
					else
					{
						value = ActivityLogDefaultItems.None;
					}
					return true;
			}

			throw new WebPanelDesignerException(WebPanelResources.GetResourceString(WebPanelResources.AddParameters_GetDefaultValueNotSupport, propertyName, this.FullyQualifiedName));
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looks for an ActionsNode as the parent or the grandparent; it is null otherwise.
			// Parent must not be null, because Parent.Parent is read whenever Parent is not an
			// ActionsNode.
			ActionsNode gridActionNode = Parent is ActionsNode ? (ActionsNode)Parent : (Parent.Parent is ActionsNode ? (ActionsNode)Parent.Parent : null);
			switch (propertyName)
			{
				case "Caption":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return false;
					}
					return true;
				case "Tooltip":
					// The tooltip is shown when the enclosing actions container enables tooltips;
					// otherwise it is shown unless the parent is a ComboNode.
					if (gridActionNode != null && gridActionNode.ShowTooltip)
					{
						return true;
					}
					return !(Parent is ComboNode);
				case "AlternateText":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return true;
					}
					return false;
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope only applies to Multiple row selection, and then only when the root
					// web form allows it.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
					{
						return false;
					}
					return RowSelectionHelper.AllowsRowSelectionScope(ObjectDesignerHelper.GetRootNode(this.GetModelPart()) as WebFormNode);
				case "ErrorNoSelectLineMessage":
					// The no-selection message applies to any RowSelection other than None, but
					// only for actions tied to a grid or freestyle.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "DisableType":
					// Hidden under columns or combo parents; elsewhere it is shown only once a
					// Condition exists.
					if (Parent is ColumnsNode)
					{
						return false;
					}
					if (Parent is ComboNode)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "DisableImage":
					// DisableImage is shown only when all four checks pass: an image action,
					// Disable mode, a non-null condition and a non-blank condition expression.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
					{
						return false;
					}
					return !string.IsNullOrWhiteSpace(DisableConditionHelper.GetExpression(propertyBag.GetPropertyValue<ConditionType>("Condition")));
				case "Image":
					if (gridActionNode != null && gridActionNode.ShowImage)
					{
						return true;
					}

					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "ConfirmMessage":
					if (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None)
					{
						return true;
					}
					return false;
				case "GenerateConfirmNoSubroutine":
					// Reads the node's own Confirm property rather than the bag, and shows only
					// for Conditional confirmation.
					return Confirm == ConfirmTypeEnum.Conditional;
				case "ActivityLogValue":
					if (EventType == EventTypeEnum.Enter)
					{
						return false;
					}
					return ActivityLogHelper.IsEnabled(ActivityLogHelper.GetSettings(propertyBag));
				case "ActivityLogItems":
					// Both item properties are shown whenever the node's current ActivityLogValue
					// has items, read from the node rather than from propertyBag.
					return ActivityLogHelper.HasItems(ActivityLogValue);
				case "ActivityLogDefaultItems":
					return ActivityLogHelper.HasItems(ActivityLogValue);
			}
			throw new WebPanelDesignerException(WebPanelResources.GetResourceString(WebPanelResources.BaseStandaloneAction_IsVisibleProperty_NotSupported, propertyName, this.FullyQualifiedName));
		}

		/// <summary>
		/// Validates value against the other properties in propertyBag; unknown names throw instead
		/// of returning false.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					// For text actions set to Disable, a non-null Condition makes the value
					// invalid.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && ((DisableTypeEnum)value) == DisableTypeEnum.Disable)
					{
						if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
						{
							return false;
						}
						return string.IsNullOrWhiteSpace(DisableConditionHelper.GetExpression(propertyBag.GetPropertyValue<ConditionType>("Condition")));
					}
					return true;
				case "DisableImage":
					// These are the same four checks that make DisableImage visible; when any of
					// them fails, the property is hidden and any value is accepted. Otherwise an
					// image is required.
					if ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable) || (propertyBag.GetPropertyValue<ConditionType>("Condition") == null) || string.IsNullOrWhiteSpace(DisableConditionHelper.GetExpression(propertyBag.GetPropertyValue<ConditionType>("Condition"))))
					{
						return true;
					}
					return value != null;
				case "Image":
					// An image action must have an image; for text actions a null Image is valid.
					if ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) && (value == null))
					{
						return false;
					}
					return true;
			}
			// Unlike the other two methods, this error message passes only the property name, not
			// FullyQualifiedName.
			throw new WebPanelDesignerException(WebPanelResources.GetResourceString(WebPanelResources.BaseStandaloneAction_IsValid_NotSupported, propertyName));
		}

		/// <summary>
		/// Returns false in this class; derived classes can override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}
		/// <summary>
		/// Yields the same three variables on every enumeration, whatever variablesPart holds:
		/// integer row and column indexes and a memo long varchar for the line values.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			yield return new FormVariable("pRowIndex", DataTypeHelper.ToDataType(VariableDataTypes.Int), false);
			yield return new FormVariable("pColumnIndex", DataTypeHelper.ToDataType(VariableDataTypes.Int), false);
			yield return new FormVariable("pLineValues", DataTypeHelper.ToDataType(VariableDataTypes.MemoLongVarChar), false);
		}
	}
}
