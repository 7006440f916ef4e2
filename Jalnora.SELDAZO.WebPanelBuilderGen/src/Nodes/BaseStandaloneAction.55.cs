/*
 * Decides, per property name, the default value, the visibility and the validity of a standalone
 * action node's settings in the web panel designer. The class attributes describe its button
 * control, variables and events, built from the node's InternalName. Each of the three methods
 * switches on the property name and throws WebPanelDesignerException for any name it does not
 * handle. Answers depend on other values in the property bag, the part's WebPanelDesignerSettings,
 * the node's parent in the tree and its event type. The DisableImage rule appears in both the
 * visibility check and the validity check.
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
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PublicWritable, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.PublicWritable, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns true for every handled name, with the default in value; an unsupported name
		/// throws instead of returning false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			WebPanelDesignerSettings settings;

			switch (propertyName)
			{
				case "Tooltip":
				case "AlternateText":
					// For Image actions, the InternalName is split into words and used as the
					// tooltip or alternate text; other types get an empty string. The regex
					// inserts a space only between a lowercase letter and the uppercase letter
					// after it, so "SaveOrder" becomes "Save Order" while "PDFExport" stays
					// unchanged.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;

				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "ConfirmMessage":
					// These four defaults are read from the part's designer settings, so the part
					// must be a FormDesignerPart or the cast fails.
					settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ConfirmMessage;
					return true;

				case "ErrorNoSelectLineMessage":
					settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorNoSelectLineMessage;
					return true;

				case "ErrorSelectMoreThanOneLineMessage":
					settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ErrorSelectMoreThanOneLineMessage;
					return true;

				case "RowSelectionScope":
					settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RowSelectionScope;
					return true;

				case "ActivityLogDefaultItems":
					// An action inside a grid logs the grid line by default, and any other action
					// logs the current line.
					if (this.GetContainerGrid() != null)
						value = ActivityLogDefaultItems.GridLine;
					else
						value = ActivityLogDefaultItems.CurrentLine;
					return true;

				case "ActivityLogValue":
					// Enter events default to BlankNonEmpty; other events take the value
					// ActivityLogValueProperty reads from the part's KBObject used as a property
					// bag.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.BlankNonEmpty : ActivityLogValueProperty.GetValue((IPropertyBag)this.Part.KBObject);
					return true;

				case "DisableType":
					// Actions placed in grid columns are disabled by default instead of hidden.
					if (this.Parent is GridColumnsNode)
						value = DisableTypeEnum.Disable;
					else
						value = DisableTypeEnum.Hide;
					return true;

				case "Caption":
					// Same word splitting as the Image tooltip, but applied to every action type.
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				default:
					throw new WebPanelDesignerException(string.Format("BaseStandaloneAction.GetDefaultValue not supported for property '{0}' in {1}", propertyName, this.GetType()));
			}
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The enclosing ActionsNode may be the parent or the grandparent; when neither is one,
			// the ShowTooltip and ShowImage overrides below do not apply.
			ActionsNode actionsNode;

			if (this.Parent is ActionsNode)
				actionsNode = (ActionsNode)this.Parent;
			else if (this.Parent.Parent is ActionsNode)
				actionsNode = (ActionsNode)this.Parent.Parent;
			else
				actionsNode = null;

			switch (propertyName)
			{
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					return ActivityLogHelper.IsEnabled(ActivityLogValue);

				case "ActivityLogValue":
					// Enter events never show the activity log choice; for other events it shows
					// only when activity logging is enabled in the settings read from the bag.
					if (EventType == EventTypeEnum.Enter)
						return false;
					return ActivityLogHelper.IsEnabled(ActivityLogHelper.GetSettings(propertyBag));

				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;

				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "Tooltip":
					// An ActionsNode with ShowTooltip forces the tooltip visible; otherwise the
					// tooltip shows everywhere except under a ComboNode.
					if (actionsNode != null && actionsNode.ShowTooltip)
						return true;
					return !(this.Parent is ComboNode);

				case "Image":
					// ShowImage likewise forces Image visible; otherwise Image shows only for
					// Image actions.
					if (actionsNode != null && actionsNode.ShowImage)
						return true;
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "DisableImage":
					// DisableImage shows only for an Image action that is disabled rather than
					// hidden and has a Condition whose string form is non-empty. IsValid requires
					// a value under the same test.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						return false;
					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
						return false;
					if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
						return false;
					return !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition")));

				case "DisableType":
					// The disable type is not offered under a ColumnsNode or ComboNode parent, and
					// elsewhere only once a Condition exists.
					if (this.Parent is ColumnsNode)
						return false;

					if (this.Parent is ComboNode)
						return false;

					return (propertyBag.GetPropertyValue<ConditionType>("Condition") != null);

				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.Disabled;

				case "RowSelection":
					// Row selection applies only to actions tied to a grid or freestyle. The error
					// messages also need a matching selection mode: None hides both messages, and
					// the more-than-one-line message needs Single.
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
						return false;
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "RowSelectionScope":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
						return false;
					// The scope matters only for multiple selection on a form that has several
					// grids.
					return WebFormHelper.HasSeveralGrids(this.Part.RootNode as WebFormNode);

				default:
					throw new WebPanelDesignerException(string.Format("BaseStandaloneAction.IsVisibleProperty not supported for property '{0}' in {1}", propertyName, this.GetType()));
			}
		}

		/// <summary>
		/// Checks value against the other entries in the bag; names other than the three handled
		/// below throw.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An Image action must have an image; other types accept any value, including
					// null.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return value != null;
					return true;

				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable && propertyBag.GetPropertyValue<ConditionType>("Condition") != null && !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition"))))
						return value != null;
					return true;

				case "DisableType":
					// A Text action may not use Disable while a Condition is set, so it must use
					// Hide instead. The value is cast directly, so it must be a DisableTypeEnum.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
						if (((DisableTypeEnum)value) == DisableTypeEnum.Disable)
							if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
								return false;
					return true;

				default:
					throw new WebPanelDesignerException(string.Format("BaseStandaloneAction.IsValid not supported for property '{0}'", propertyName));
			}
		}

		/// <summary>
		/// False here; derived classes can override it to mark actions that belong to a combo.
		/// </summary>
		public virtual bool IsComboAction
		{
			get { return false; }
		}
	}
}
