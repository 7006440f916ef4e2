/*
 * Decides which action properties the designer shows and whether an entered value is accepted, for
 * actions that generate click, enter-key and user-routine events. Both answers come from the other
 * values in the same property bag and from where the node sits in the tree. The parent or
 * grandparent may be an ActionsNode, and a ComboNode or ColumnsNode parent also changes the
 * answers. Each method handles a fixed set of property names and throws WebPanelDesignerException
 * for any other name, so a new property needs a case in whichever method the designer calls for
 * it.
 */
using Artech.Common.Framework.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// <BaseStandaloneAction>
    /// Presenta la lógica de creacion del codigo de los eventos del action
    /// No posee lógica de aplicación propia (no implemeta "IAction")
    /// todos sus hijos hacen una partcie comun que es el llamado a la subrutina SetRowPosition
    /// </summary>
    //Template for event on click
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    //Template for when user enter event
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    //Template to set activity name
    [VariableDef("Activity")]
    //Template for user code
    [MethodDef("UserSub", MethodType_Enum.SubProc, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    //Variable to store the ActionControl needed for the 'Click event' template
    [ControlDef("ActionControl", ControlType_Enum.Webwrappera, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    //Template to define automatic behaviour when an action is selected
    [MethodDef("SetRowPosition", MethodType_Enum.SubProc, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    //Attribute to controll the logic of the parameters
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region INodeValidProperty Members

        /// <summary>
        /// Returns true when the named property should be shown for this node, reading sibling
        /// values such as Type, DisableType, Condition, Confirm and RowSelection through the bag.
        /// </summary>
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The owning ActionsNode may be the direct parent or one level higher; it stays null
            // otherwise, and then the Tooltip and Image cases fall back to their normal rules.
            ActionsNode actionsNode = null;
            if (Parent is ActionsNode)
                actionsNode = (ActionsNode)Parent;
            else if (Parent.Parent is ActionsNode)
                actionsNode = (ActionsNode)Parent.Parent;

            switch (propertyName)
            {
                // Shown only when all three hold: Type is Image, DisableType is Disable, and
                // Condition is present with a non-empty string value, so a plain text action never
                // offers a disabled image.
                case "DisableImage":
                    {
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                            return false;
                        if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
                            return false;
                        Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
                        if (ReferenceEquals(condition, null))
                            return false;
                        return !string.IsNullOrEmpty((string)condition);
                    }
                // ForceTooltips on the owning ActionsNode overrides the combo rule; without it,
                // actions inside a ComboNode hide the tooltip.
                case "Tooltip":
                    if (actionsNode != null && actionsNode.ForceTooltips)
                        return true;
                    return !(Parent is ComboNode);
                // Actions fired by the Enter key never expose the activity-log value; the rest
                // depend on whether activity logging is enabled.
                case "ActivityLogValue":
                    if (EventType == BaseStandaloneAction.EventTypeEnum.Enter)
                        return false;
                    return IsActivityLogEnabled();
                // Image actions have no caption; every other Type shows it.
                case "Caption":
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                // Hidden inside columns and combos. Elsewhere it is shown as soon as a Condition
                // object exists, even if its text is empty, which is looser than the DisableImage
                // rule.
                case "DisableType":
                    if (Parent is ColumnsNode)
                        return false;
                    if (Parent is ComboNode)
                        return false;
                    return !ReferenceEquals(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition"), null);
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
                // Any row-selection mode other than None makes the no-selection message relevant,
                // but only for actions tied to a grid or freestyle.
                case "ErrorNoSelectLineMessage":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                // Depends on ActivityLogValue, not on the bag; ActivityLogItems below uses the
                // same test.
                case "ActivityLogDefaultItems":
                    return Jalnora.Common.Helpers.PropertyExtensions.IsNotEmpty(ActivityLogValue);
                // ForceImages on the owning ActionsNode shows the image even for text actions.
                case "Image":
                    if (actionsNode != null && actionsNode.ForceImages)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                // Only Multiple selection can have a scope, and the root web form must also allow
                // it.
                case "RowSelectionScope":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Multiple)
                        return false;
                    return (Document.RootNode as WebFormNode).AllowsRowSelectionScope;
                // The too-many-lines message applies only to Single selection; Multiple accepts
                // several lines, so it never shows there.
                case "ErrorSelectMoreThanOneLineMessage":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Single)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ActivityLogItems":
                    return Jalnora.Common.Helpers.PropertyExtensions.IsNotEmpty(ActivityLogValue);
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                // The message includes both the property name and this node's InternalName, which
                // identifies the node being edited.
                default:
                    throw new WebPanelDesignerException(string.Format(Properties.Resources.UnknownVisibleProperty, propertyName, InternalName));
            }
        }

        /// <summary>
        /// Validates a candidate value for the named property against the other values already in
        /// the bag; returning true means no constraint applies.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                // An image is mandatory only for Image actions; for other types any value,
                // including null, passes.
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return value != null;
                    return true;
                // Mirrors the DisableImage visibility rule: a null value is rejected only when the
                // property would be visible, that is for an Image action set to Disable with a
                // non-empty condition.
                case "DisableImage":
                    {
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                            return true;
                        if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
                            return true;
                        Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
                        if (ReferenceEquals(condition, null))
                            return true;
                        if (string.IsNullOrEmpty((string)condition))
                            return true;
                        return value != null;
                    }
                // Only Text actions whose new value is Disable are checked further; every other
                // combination is accepted at once.
                case "DisableType":
                    {
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
                            return true;
                        if ((BaseStandaloneAction.DisableTypeEnum)value != BaseStandaloneAction.DisableTypeEnum.Disable)
                            return true;
                        Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
                        if (!ReferenceEquals(condition, null))
                            return false;
                        return string.IsNullOrEmpty((string)condition);
                    }
                default:
                    // Unlike the visibility error, this message carries only the property name.
                    throw new WebPanelDesignerException(string.Format(Properties.Resources.UnknownValidProperty, propertyName));
            }
        }

        #endregion
    }
}
