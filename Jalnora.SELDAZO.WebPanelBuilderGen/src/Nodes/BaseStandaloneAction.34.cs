/*
 * Supplies the designer rules for a standalone action node: the default each property takes,
 * whether a property is shown, and whether a value is acceptable. The class attributes declare the
 * variables, control and events or subroutines it generates, with names built from the
 * {InternalName} template. All three methods read the node's property bag and its place in the
 * node tree (parent, grandparent, root, containing grid), and several read the
 * WebPanelDesignerSettings. Each method throws WebPanelDesignerException for a property name it
 * has no case for, so a new property needs a case in every method that is asked about it.
 */
using System;
using System.Linq;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Visitors.Parser.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Visitors;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum;
using static Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum;
using static Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum;
using Jalnora.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Variables
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]

	// Controls
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Private, "{InternalName}", true)]

	// Methods
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]

	[VariableDef("Activity")]

	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Always returns true with value set; an unknown property name throws instead of returning
		/// false.
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
					}
					else
					{
						// Splits the internal name at each lowercase-to-uppercase boundary, so
						// "SaveOrder" becomes "Save Order"; only Image actions get this text,
						// other types get an empty string.
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					break;

				case "ConfirmMessage":
					{
						// Confirm and error message defaults come from the designer-wide settings,
						// so changing the settings changes the default of every action that has
						// not overridden it.
						WebPanelDesignerSettings settings = (this as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ConfirmMessage;
						break;

					}
				case "Caption":
					{
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					break;

				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					break;

				case "DisableType":
					// A Text action always hides; otherwise an action directly inside a
					// GridColumnsNode is disabled, and any other placement hides.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
					{
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
					}
					else if (this.GetParentNode() is GridColumnsNode)
					{
						value = BaseStandaloneAction.DisableTypeEnum.Disable;
					}
					else
					{
						value = BaseStandaloneAction.DisableTypeEnum.Hide;
					}
					break;

				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						value = string.Empty;
					}
					else
					{
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					break;

				case "ActivityLogDefaultItems":
					// An action inside a grid logs its conditions by default, and any other action
					// logs its parameters.
					if (GetContainerGrid(this) != null)
					{
						value = LanviRa.Utils.ActivityLogDefaultItems.Conditions;
					}
					else
					{
						value = LanviRa.Utils.ActivityLogDefaultItems.Parameters;
					}
					break;

				case "ActivityLogValue":
					// An Enter event logs no value; otherwise the value is taken from the
					// grandparent node, read as a property bag.
					value = EventType == EventTypeEnum.Enter ? LanviRa.Utils.ActivityLogValue.NoValue : new LanviRa.Utils.ActivityLogValue().GetValue(this.GetParentNode().GetParentNode() as IPropertyBag);
					break;

				case "RowSelectionScope":
					WebPanelDesignerSettings designerSettings = (this as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
					value = designerSettings.RowSelectionScope;
					break;

				case "ErrorSelectMoreThanOneLineMessage":
					{
						WebPanelDesignerSettings settings = (this as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ErrorSelectMoreThanOneLineMessage;
						break;
					}
				case "ErrorNoSelectLineMessage":
					{
						WebPanelDesignerSettings settings = (this as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						value = settings.ErrorNoSelectLineMessage;
						break;
					}
				default:
					throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionMessages.GetDefaultValue, propertyName, this.FullyQualifiedName));
			}
			return true;
		}

		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looks for the ActionsNode one or two levels up, so an action nested one level below
			// an ActionsNode still honours that node's AllowImage and AllowTooltip flags.
			ActionsNode actionsNode = this.GetParentNode() as ActionsNode ?? this.GetParentNode().GetParentNode() as ActionsNode;
			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;

				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.No;

				case "Image":
					// The image is shown for every action type when the ActionsNode allows images;
					// otherwise only for Image actions.
					if (actionsNode != null && actionsNode.AllowImage)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "DisableImage":
					// DisableImage appears only for an Image action whose DisableType is Disable
					// and whose condition is non-empty, the same three checks IsValid uses to
					// require a value.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
						|| propertyBag.GetPropertyValue<Nodes.BaseStandaloneAction.DisableTypeEnum>("DisableType") != Nodes.BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return false;
					}
					return !string.IsNullOrEmpty(GetConditionValue(propertyBag));

				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "Tooltip":
					if (actionsNode != null && actionsNode.AllowTooltip)
					{
						return true;
					}
					// Without an ActionsNode that allows tooltips, the tooltip is hidden only when
					// the parent is a ComboNode.
					return !(this.GetParentNode() is ComboNode);

				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "RowSelectionScope":
					// The RowSelection value gates three properties: Multiple shows the scope,
					// Single shows the more-than-one-line error, and any value except None shows
					// the no-line error.
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
					{
						return false;
					}
					return IsRowSelectionScopeAvailable(this.GetRootNode() as WebFormNode);

				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorNoSelectLineMessage":
					if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
					{
						return false;
					}
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "DisableType":
					// Order matters here: a blank or whitespace condition hides DisableType before
					// placement is checked, so a Text action under an ActionsNode still shows it
					// only when a condition is set.
					if (string.IsNullOrWhiteSpace(GetConditionValue(propertyBag)))
					{
						return false;
					}
					else if (this.GetParentNode() is ColumnsNode || this.GetParentNode() is ComboNode)
					{
						return false;
					}
					else if (this.GetParentNode() is ActionsNode)
					{
						return true;
					}
					else
					{
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
					}

				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return IsValidConditionType(ActivityLogValue);

				case "ActivityLogValue":
					// Enter events never show ActivityLogValue, which matches GetDefaultValue
					// giving them NoValue.
					if (EventType == EventTypeEnum.Enter)
					{
						return false;
					}
					return IsActivityLogEnabled(GetActivityLog(propertyBag));

				case "GenerateConfirmNoSubroutine":
					// The ConfirmNo subroutine option is offered only for conditional
					// confirmation.
					return Confirm == Nodes.BaseStandaloneAction.ConfirmTypeEnum.Conditional;

				default:
					throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionMessages.GetIsVisibleProperty, propertyName, this.FullyQualifiedName));
			}
		}

		/// <summary>
		/// Returns false only when a required image is missing; DisableType is always accepted and
		/// an unknown property name throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						// An Image action must have an image; for other types any value, including
						// null, is accepted.
						return value != null;
					}
					else
					{
						return true;
					}

				case "DisableImage":
					// DisableImage is required under the same conditions that make it visible;
					// outside them any value passes.
					if (propertyBag.GetPropertyValue<Nodes.BaseStandaloneAction.DisableTypeEnum>("DisableType") == Nodes.BaseStandaloneAction.DisableTypeEnum.Disable && propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& !string.IsNullOrEmpty(GetConditionValue(propertyBag)))
					{
						return value != null;
					}
					else
					{
						return true;
					}
				case "DisableType":
					return true;

				default:
					throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionMessages.IsValid, propertyName));
			}
		}

		/// <summary>
		/// Subclasses override this virtual property to mark combo actions; the base action reports
		/// false.
		/// </summary>
		public virtual bool IsComboAction { get { return false; } }
		

	}
}
