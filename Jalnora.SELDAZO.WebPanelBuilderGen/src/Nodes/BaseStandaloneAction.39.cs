/*
 * Supplies design-time behaviour for a standalone action node in the web panel designer: default
 * values, property visibility and value validation, each chosen by a switch on the property name.
 * The three methods read the node's property bag, its place in the tree (parent type, enclosing
 * actions node, containing grid) and the designer settings of the form part. A name a method does
 * not handle throws WebPanelDesignerException, so the names each switch accepts must match the
 * properties the node exposes. The class attributes declare the subs, events, variable and control
 * generated for the action, all templated on InternalName.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIElements;
using System;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event,MethodVisibilityType_Enum.Protected,"'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action",true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}",true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected,"'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction: NoSkipAction, IInitialize
	{
		/// <summary>
		/// Returns true for every handled name and throws for any other, so the result never
		/// signals a missing default. Several defaults come from InternalName with a space put
		/// between a lowercase letter and the uppercase letter after it, so "SaveOrder" becomes
		/// "Save Order".
		/// </summary>
		public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
                case "Tooltip":
                    // Only image actions get a derived tooltip; every other action type defaults
                    // to an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        value = string.Empty;
                    else
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
					value = DisableTypeEnum.Disable;
                    // Disable is the default only for an action whose direct parent is a
                    // GridColumnsNode; an action under any other parent is hidden instead.
                    if (!(this.GetParent() is GridColumnsNode))
                        value = DisableTypeEnum.Hide;
					return true;
				case "RowSelectionScope":
					// Settings are read through the form designer part, so the node must be
					// attached to a part before this default is asked for.
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().DefaultActionRowSelectionScope;
					return true;
				case "ActivityLogDefaultItems":
					// With no containing grid the log records the internal name; inside a grid it
					// records the grid keys.
					if (GetContainerGrid(this) == null)
						value = ActivityLogDefaultItems.InternalName;
					else
						value = ActivityLogDefaultItems.GridKeys;
					return true;
				case "AlternateText":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "ConfirmMessage":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().DefaultActionConfirmMessage;
					return true;
				case "ErrorSelectMoreThanOneLineMessage":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().DefaultActionErrorSelectMoreMessage;
					return true;
				case "ErrorNoSelectLineMessage":
					value = this.GetFormDesignerPart().GetSettingsProperties<WebPanelDesignerSettings>().DefaultActionErrorNoSelectMessage;
					return true;

				case "ActivityLogValue":
					// Enter events never log by default; other events take the default that the
					// form's transaction part gives.
					value = EventType == EventTypeEnum.Enter ? ActivityLogValue.None : ActivityLogValues.PropActivityLogValue.GetValue(this.GetFormDesignerPart().Form.TransactionPart);
					return true;

				case "Caption":
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;
				case "TransactionName":
					// The transaction name defaults to whatever the EntityName property currently
					// holds.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
				default:
					// The message carries both the unknown property name and the node.
					throw new WebPanelDesignerException(string.Format(Messages.InvalidPropertyAccess, propertyName, this.Node));
			}
			
		}

		/// <summary>
		/// Returns a value indicating whether if a property is visible or not.
		/// </summary>
		/// <param name="propertyName">Name of the property to check if visible or not.</param>
		/// <param name="propertyBag">Property bag containing all the properties of a node.</param>
		/// <returns><b>True</b> if the property is visible, <b>False</b> if the property is NOT visible.</returns>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            // Resolves the enclosing actions node from the direct parent or the grandparent; it
            // stays null when neither is an ActionsNode.
            ActionsNode actionsParent;
            if (this.GetParent() is ActionsNode)
                actionsParent = (ActionsNode)this.GetParent();
            else
                actionsParent = this.GetParent().Parent as ActionsNode;
            switch (propertyName)
            { 
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Tooltip":
					// A tooltip is always shown outside a combo; inside a combo it is shown only
					// when the enclosing actions node enables tooltips.
					return (actionsParent != null && actionsParent.EnableTooltip) || !(this.GetParent() is ComboNode);
				case "GenerateConfirmNoSubroutine":
					return Confirm == ConfirmTypeEnum.Conditional;
                case "DisableType":
                    // Hidden under column or combo parents, and also when no condition is set,
                    // since without a condition there is nothing to disable on.
                    return !(this.GetParent() is ColumnsNode) && !(this.GetParent() is ComboNode) && propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// The scope matters only for multiple selection on a form that casts to
					// WebFormNode.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && (this.GetFormDesignerPart().Form as WebFormNode).IsNotNull();
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return ActivityLogValues.IsActive(ActivityLogValue);
				case "ActivityLogValue":
					// Kept consistent with GetDefaultValue, where an Enter event defaults to no
					// logging.
					if (EventType == EventTypeEnum.Enter)
						return false;
					return ActivityLogValues.IsActivityLogEnabled(ActivityLogValues.GetTransaction(propertyBag));
				case "Image":
					// Shown either because the enclosing actions node uses images for all actions,
					// or because this action is itself an image.
					return (actionsParent != null && actionsParent.UseImages) || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableImage":
                    // Shown only for an image action that is disabled rather than hidden and that
                    // has a real condition, meaning neither null nor a null condition.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && propertyBag.GetPropertyValue<ConditionType>("Condition") != null
                        && !ConditionTypes.IsNullCondition(propertyBag.GetPropertyValue<ConditionType>("Condition"));
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
				case "ErrorSelectMoreThanOneLineMessage":
					// The "more than one line" error applies only to single selection, because
					// multiple selection allows several rows.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorNoSelectLineMessage":
					// Any mode other than Standalone needs at least one row, so the "no line
					// selected" message applies.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Standalone && this.IsStandaloneActionRelatedToGridOrFreestyle;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.InvalidPropertyVisibilityAccess, propertyName, this.Node));
			}
		}

		/// <summary>
		/// Returns a value indicating whether if a property value is valid.
		/// </summary>
		/// <param name="propertyName">Name of the property to be validated.</param>
		/// <param name="propertyBag">Property bag containing all the properties of a node.</param>
		/// <param name="value">Value to be validated.</param>
		/// <returns><b>True</b> if the property value is valid, <b>False</b> if the property value is NOT valid.</returns>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "DisableType":
					// A text action may use Disable only if its condition is either null or a null
					// condition; any other type or disable mode passes.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text
						|| (DisableTypeEnum)value != DisableTypeEnum.Disable
						|| (propertyBag.GetPropertyValue<ConditionType>("Condition") == null || ConditionTypes.IsNullCondition(propertyBag.GetPropertyValue<ConditionType>("Condition")));
				case "Image":
					// An image is required only when the action type is Image; for other types any
					// value, null included, is accepted.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? value != null : true;
				case "DisableImage":
					// Requires a disabled image exactly when IsVisibleProperty shows it: for Type
					// Image, DisableType Disable and a real condition, a null value fails, and any
					// other combination passes.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
						|| propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable
						|| propertyBag.GetPropertyValue<ConditionType>("Condition") == null
						|| ConditionTypes.IsNullCondition(propertyBag.GetPropertyValue<ConditionType>("Condition"))
						|| value != null;
				default:
					// Unlike the other two methods, this message carries only the property name
					// and not the node.
					throw new WebPanelDesignerException(string.Format(Messages.InvalidPropertyValue, propertyName));
			}
		}

		/// <summary>
		/// The base action is never a combo action; the property is virtual so that derived node
		/// types can report true.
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
