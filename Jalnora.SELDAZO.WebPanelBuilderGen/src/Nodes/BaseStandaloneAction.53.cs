/*
 * Supplies the designer's property-grid behaviour for a standalone action node: default values,
 * whether each property is shown, and whether a proposed value is accepted. Each of these is
 * chosen by property name and read from the node's property bag. The three methods apply the same
 * chain of conditions: for example, DisableImage is shown and required only when Type is Image,
 * DisableType is Disable and the Condition has a non-empty expression. Settings-based defaults
 * come from the WebPanelDesignerSettings of the owning FormDesignerPart. A property name that no
 * switch handles raises WebPanelDesignerException. GetVariables yields the local Action variable
 * that the class-level attributes also declare.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Multiple, ControlVisibilityType_Enum.SubTypeSelect, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Multiple, MethodVisibilityType_Enum.SubTypeSelect, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.SubContent, MethodVisibilityType_Enum.TypeSelect, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Multiple, MethodVisibilityType_Enum.SubTypeSelect, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.SubContent, MethodVisibilityType_Enum.SubTypeSelect, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns true for every handled name, with the default in value; an unhandled name throws
		/// rather than returning false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Declared once and filled only by the four cases that read designer settings.
			WebPanelDesignerSettings settings;
			switch (propertyName)
			{
				case "Tooltip":
					// Only Image actions get a generated tooltip; every other type defaults to an
					// empty string.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					// Inserts a space wherever a lowercase letter is directly followed by an
					// uppercase one, so "SaveOrder" becomes "Save Order", while "XMLData" stays
					// unchanged because no lowercase letter precedes an uppercase one.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ActivityLogValue":
					// Enter events start with an empty log value; other events take the default
					// stored on the part's KB object.
					value = EventType == BaseStandaloneAction.EventTypeEnum.Enter
						? ActivityLogValue.Empty
						: ActivityLogProperties.DefaultActivityLogValue.GetValue((IPropertyBag)Part.KBObject);
					return true;
				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "DisableType":
					// Actions placed directly under grid columns default to Disable, and every
					// other placement defaults to Hide.
					if (!(Parent is GridColumnsNode))
					{
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
						return true;
					}
					value = BaseStandaloneAction.DisableTypeEnum.Disable;
					return true;
				case "ConfirmMessage":
					settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessageDefault;
					return true;
				case "ErrorNoSelectLineMessage":
					settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessageDefault;
					return true;
				case "ActivityLogDefaultItems":
					// Inside a grid, the log entry links the entity to the action; outside a grid,
					// it shows only the action name.
					value = GetContainerGrid(this) != null
						? ActivityLogDefaultItems.LinkToTypeEntityToActionAsDisplayedOnTheLog
						: ActivityLogDefaultItems.OnlyShowTheActionNameAsDisplayedOnTheLog;
					return true;
				case "RowSelectionScope":
					settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScopeDefault;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessageDefault;
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
						return true;
					}
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					// Defaults to the action's current EntityName value.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Resources.UnknownPropertyToDesigner, propertyName, Name));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The ActionsNode may be the direct parent or the grandparent, so its tooltip and
			// image switches still apply when the action sits one level deeper.
			ActionsNode actionsNode;
			if (Parent is ActionsNode)
			{
				actionsNode = (ActionsNode)Parent;
			}
			else if (Parent.Parent is ActionsNode)
			{
				actionsNode = (ActionsNode)Parent.Parent;
			}
			else
			{
				actionsNode = null;
			}

			switch (propertyName)
			{
				// Shown only when all four conditions hold; IsValid uses the same chain to decide
				// when a DisableImage is required.
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
					{
						return false;
					}
					return !string.IsNullOrEmpty(GetConditionExpression(propertyBag.GetPropertyValue<ConditionType>("Condition")));
				case "Tooltip":
					// The actions node can force tooltips on; otherwise they are hidden only for
					// actions inside a combo.
					if (actionsNode != null && actionsNode.ShowActionTooltips)
					{
						return true;
					}
					return !(Parent is ComboNode);
				case "ActivityLogValue":
					// Enter events never expose a log value, which matches the empty default set
					// in GetDefaultValue.
					if (EventType == BaseStandaloneAction.EventTypeEnum.Enter)
					{
						return false;
					}
					return IsActivityLogEnabled(GetModel(propertyBag));
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "DisableType":
					// Column and combo actions have no disable-type choice, and elsewhere the
					// choice only matters once a Condition exists.
					if (Parent is ColumnsNode)
					{
						return false;
					}
					if (Parent is ComboNode)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
				case "ErrorNoSelectLineMessage":
					// The "no line selected" message applies only when some row selection is
					// required and the action is tied to a grid or freestyle.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Reads the node's current ActivityLogValue, not the value in propertyBag.
					return IsActivityLogActive(ActivityLogValue);
				case "Image":
					// As with Tooltip, the actions node can force the Image property to be shown
					// even for non-image actions.
					if (actionsNode != null && actionsNode.ShowActionImages)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "RowSelectionScope":
					// A scope applies only to multiple selection, and only if the form node
					// supports it.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Multiple)
					{
						return false;
					}
					return SupportsRowSelectionScope(Part.Node as WebFormNode);
				case "ErrorSelectMoreThanOneLineMessage":
					// The "more than one line" error makes sense only for single-row selection.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Single)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				default:
					throw new WebPanelDesignerException(string.Format(Resources.UnknownPropertyToDesigner, propertyName, Name));
			}
		}

		/// <summary>
		/// Returns whether value is acceptable for propertyName, given the other values already in
		/// the bag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An Image action must have an image; other types may leave it null.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return value != null;
					}
					return true;
				case "DisableImage":
					// Each early return exempts a case in which DisableImage is hidden, so a
					// missing image is an error only when it would be shown.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return true;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return true;
					}
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
					{
						return true;
					}
					if (string.IsNullOrEmpty(GetConditionExpression(propertyBag.GetPropertyValue<ConditionType>("Condition"))))
					{
						return true;
					}
					return value != null;
				case "DisableType":
					// This check applies only to Text actions; every other type accepts any
					// disable type.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
					{
						return true;
					}
					// Casts the proposed value, so value must be a DisableTypeEnum here, and any
					// choice other than Disable passes.
					if ((BaseStandaloneAction.DisableTypeEnum)value != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return true;
					}
					// A Text action that has a Condition set cannot use Disable.
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
					{
						return false;
					}
					return string.IsNullOrEmpty(GetConditionExpression(propertyBag.GetPropertyValue<ConditionType>("Condition")));
				default:
					throw new WebPanelDesignerException(string.Format(Resources.UnknownPropertyToDesigner, propertyName));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Yields a single variable whose type text is the "{ActionType}" template; its last
			// argument comes from Support4NodeActions().
			yield return new FormVariable("Action", VariableType_Enum.Local, "{ActionType}", Support4NodeActions());
		}

		/// <summary>
		/// Defaults to false; the property is virtual, so derived nodes can report themselves as
		/// combo actions.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}
	}
}
