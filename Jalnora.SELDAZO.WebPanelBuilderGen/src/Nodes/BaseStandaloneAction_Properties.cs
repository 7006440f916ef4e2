/*
 * Declares through attributes the members generated for a standalone action, each named from
 * InternalName: a user subroutine, a click event bound to the {InternalName}_Action variable, an
 * event, a row-position subroutine, an activity variable, an action variable and an action
 * control. IsVisibleProperty decides which designer properties are shown, using other values in
 * the property bag, the node's parent and its own members. IsValid checks a proposed value. Both
 * throw WebPanelDesignerException for a property name they do not handle.
 */
using System;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IInitialize, IBaseDesignerNode, INodeValidProperty
    {
        /// <summary>
        /// The base action is never a combo action; subclasses can override this.
        /// </summary>
        public virtual bool IsComboAction
        {
            get { return false; }
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                // RowSelectionScope appears only for Multiple, the too-many-lines message only for
                // Single, and the no-line message for either one; all three also need the action
                // to be related to a grid or freestyle.
                case "RowSelectionScope":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ConfirmMessage":
                    return (ConfirmTypeEnum)propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
                case "Image":
                    {
                        // The ActionsNode is looked up on the parent, then on the grandparent; so
                        // a text action inside a hidden actions container still shows Image.
                        ActionsNode parentOfClass = this.Parent as ActionsNode ?? this.Parent.Parent as ActionsNode;
                        return ((parentOfClass != null) && (parentOfClass.Visibility == ActionsVisibilityEnum.Hidden)) || (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                    }
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "DisableType":
                    // DisableType is hidden under column and combo parents, and it needs a
                    // Condition to be set.
                    return !(Parent is ColumnsNode) && !(this.Parent is ComboNode) && propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null;
                case "DisableImage":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Tooltip":
                    {
                        ActionsNode parentOfClass2 = this.Parent as ActionsNode ?? this.Parent.Parent as ActionsNode;
                        // A combo child shows Tooltip only when the ActionsNode found on its
                        // parent or grandparent is not hidden; an action under any other parent
                        // always shows it.
                        return ((parentOfClass2 != null) && (parentOfClass2.Visibility != ActionsVisibilityEnum.Hidden)) || !(this.Parent is ComboNode);
                    }
                case "AlternateText": return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Both log-item properties follow the node's own ActivityLogValue member, not
                    // the value held in the bag.
                    return ActivityLogValue;
                case "ActivityLogValue":
                    // Enter-type events hide the activity log switch.
                    return EventType != BaseStandaloneAction.EventTypeEnum.Enter;
                default:
                    throw new WebPanelDesignerException(string.Format(Constants.PropertyVisibility_PropertyNotFound, propertyName, this.PublicName));
            }
        }

        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    // An Image value is required only when Type is Image.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image) || (value != null);
                case "DisableType":
                    // Disable on a Text action is valid only with a Condition for which
                    // VersionNumber.LessThan(GXVersion, 7, true) is false; other types and other
                    // values always pass. value is cast to DisableTypeEnum only for Text actions,
                    // and a value of another type throws there.
                    return (!(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text) || (((BaseStandaloneAction.DisableTypeEnum)value) != BaseStandaloneAction.DisableTypeEnum.Disable) || ((propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null) && !VersionNumber.LessThan(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition").GXVersion, 7, true)));
                // Any value is accepted, whatever the type.
                case "DisableImage": return true;
            }
            // Unlike in IsVisibleProperty, this message carries only the property name.
            throw new WebPanelDesignerException(string.Format(Constants.PropertyValidation_PropertyNotFound, propertyName));
        }
    }
}
