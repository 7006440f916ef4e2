/*
 * Supplies the designer hooks for a standalone action node in a web panel: default values for its
 * properties, which properties are shown, validation of a few chosen values, and the form
 * variables the action adds. The class attributes declare the control, variables and events the
 * action generates, with names built from the {InternalName} template. GetDefaultValue draws on
 * the node's EventType, its position in the tree, the InternalName and Type properties, and the
 * settings object of the designer part. IsVisibleProperty and IsValid decide mostly from the
 * parent node type and from the Type, Condition, DisableType and RowSelection values in the
 * property bag. Each of the three property methods throws WebPanelDesignerException for a property
 * name it has no case for, so callers must ask only about the names listed there.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.Exclusive, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [VariableDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
    {
        /// <summary>
        /// Every handled property sets value and returns true; an unlisted name never returns false
        /// but throws after the switch.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ActivityLogValue":
                    // Enter-type actions default to no activity logging; any other action takes
                    // the ActivityLogValue property of its containing control node.
                    value = this.EventType == EventTypeEnum.Enter ? ActivityLogValue.None : this.GetContainingControlNode().GetPropertyValue(ActionsNode.ActivityLogValueProperty);
                    return true;
                case "ActivityLogDefaultItems":
                    // Defaults to Container when GetContainerGrid finds a grid around this action,
                    // otherwise to Transaction.
                    value = GetContainerGrid(this) != null ? ActivityLogDefaultItems.Container : ActivityLogDefaultItems.Transaction;
                    return true;
                case "Caption":
                    // The regex puts a space between a lowercase letter and the uppercase letter
                    // after it, so "DeleteCustomer" becomes "Delete Customer", while "HTMLExport"
                    // has no such pair and is left as it is.
                    value = properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2");
                    return true;
                case "AlternateText":
                    // Only image actions get the spaced InternalName as alternate text; every
                    // other type gets an empty string.
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;
                case "Tooltip":
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;
                case "DisableType":
                    // Actions placed directly under a GridColumnsNode default to Disable; all
                    // others default to Hide.
                    value = this.ParentNode is GridColumnsNode ? BaseStandaloneAction.DisableTypeEnum.Disable : BaseStandaloneAction.DisableTypeEnum.Hide;

                    return true;
                case "TransactionName":
                    // The default transaction is whatever EntityName holds in the same property
                    // bag.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ConfirmMessage":
                    // The cast needs Part to be a FormDesignerPart, or it throws
                    // InvalidCastException; the settings variable declared here is shared by the
                    // later cases because the whole switch is one scope.
                    WebPanelDesignerSettings settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.ConfirmMessage;
                    return true;
                case "RowSelectionScope":
                    settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.DefaultRowSelectionScope;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.ErrorSelectMoreThanOneLineMessage;
                    return true;
                case "ErrorNoSelectLineMessage":
                    settings = ((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>();
                    value = settings.ErrorNoSelectLineMessage;
                    return true;
                default:
                    break;
            }
            // Unknown names reach here because the default case only breaks out of the switch.
            throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.DefaultValue_Unsupported_Property, propertyName, this.Name));
        }
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            ActionsNode actions = null;
            // The ActionsNode is the parent if the parent is one, else the grandparent if that is
            // one, else null; only the Tooltip and Image cases use it.
            actions = (this.ParentNode as ActionsNode) != null ? (ActionsNode)this.ParentNode : ((this.ParentNode.ParentNode as ActionsNode) != null ? (ActionsNode)this.ParentNode.ParentNode : null);
            switch (propertyName)
            {
                case "ActivityLogValue":
                    // Hidden for Enter-type actions and for actions inside a ComboNode.
                    if (this.EventType == EventTypeEnum.Enter)
                        return false;
                    else
                        return !(this.ParentNode is ComboNode);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Reads the node's current ActivityLogValue, not the bag, so these items show
                    // only while logging is enabled.
                    return this.ActivityLogValue != ActivityLogValue.None;
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "DisableType":
                    // Never shown under a ColumnsNode or ComboNode; elsewhere it appears only once
                    // a Condition has been set.
                    if (this.ParentNode is ColumnsNode || this.ParentNode is ComboNode)
                        return false;
                    else
                        return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
                case "Tooltip":
                    // An ActionsNode that asks for tooltips forces the property visible, even
                    // inside a ComboNode.
                    if (actions != null && ActionsNode.ShowTooltip(actions))
                        return true;
                    else
                        return !(this.ParentNode is ComboNode);
                case "Image":
                    // Inside an activity-log ActionsNode the image is always offered; otherwise
                    // only image-type actions show it.
                    if (actions != null && ActionsNode.IsActivityLog(actions))
                        return true;
                    else
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
                case "DisableImage":
                    // Shown only when all hold: the type is Image, DisableType is Disable, a
                    // Condition is set, and ConditionTypeService.DoNotExist reports false for it.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    else if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return false;
                    else if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
                        return false;
                    else
                        return !ConditionTypeService.DoNotExist(propertyBag.GetPropertyValue<ConditionType>("Condition"));
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Needs Multiple row selection and a panel whose root node is a WebFormNode.
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                        return false;
                    else
                        return this.Part.RootNode as WebFormNode != null;
                case "ErrorSelectMoreThanOneLineMessage":
                    if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                        return false;
                    else
                        return this.IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    // Shown for grid or freestyle related actions whenever any row selection mode
                    // other than None is chosen.
                    if (!this.IsStandaloneActionRelatedToGridOrFreestyle)
                        return false;
                    else
                        return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != RowSelectionEnum.None;
                default:
                    break;
            }
            throw new WebPanelDesignerException(string.Format(WebPanelBuilderGen.Resources.IsVisibleProperty_Unsupported_Property, propertyName, this.Name));
        }

        /// <summary>
        /// Checks a proposed value against the rest of the bag; properties outside the three cases
        /// throw rather than count as valid.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DisableType":
                    // Only text actions are checked here; every other type accepts any
                    // DisableType.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
                        return true;
                    // For a text action, Hide is always accepted, while Disable passes only when
                    // Condition is null and DoNotExist also reports true for it.
                    return (Nodes.BaseStandaloneAction.DisableTypeEnum)value == BaseStandaloneAction.DisableTypeEnum.Disable ? propertyBag.GetPropertyValue<ConditionType>("Condition") == null && ConditionTypeService.DoNotExist(propertyBag.GetPropertyValue<ConditionType>("Condition")) : true;
                case "Image":
                    // An image action must have a non-null image; other types accept anything,
                    // null included.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? value != null : true;
                case "DisableImage":
                    // A disable image is needed only for an image action set to Disable; otherwise
                    // any value passes.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
                        return true;
                    else
                        return propertyBag.GetPropertyValue<ConditionType>("Condition") == null || ConditionTypeService.DoNotExist(propertyBag.GetPropertyValue<ConditionType>("Condition")) ? true : value != null;
                default:
                    break;
            }
            // Unlike the two methods above, this message is formatted with the property name only.
            throw new WebPanelDesignerException(string.Format(WebPanelBuilderGen.Resources.IsValid_Unsupported_Property,propertyName));
        }
        /// <summary>
        /// Base actions report false; the property is virtual so a subclass can return true.
        /// </summary>
        public virtual bool IsComboAction { get { return false; } }
        /// <summary>
        /// Lazy iterator, so the property reads below happen only when the caller enumerates; the
        /// action variable always comes first and is auto-created under InternalName and
        /// auto-freed.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            yield return new FormVariable
            {
                Name = ActionVariable.Name,
                QualifiedName = ActionVariable.VarType,
                Picture = string.Empty,
                Description = ActionVariable.Description,
                AutoCreate = InternalName,
                AutoFree = true,
            };

            // Enter-type actions also get the activity variable, so enumeration yields two
            // variables for them and one otherwise.
            if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
            {
                yield return new FormVariable
                {
                    Name = ActivityVariable.Name,
                    QualifiedName = ActivityVariable.VarType,
                    Picture = string.Empty,
                    Description = ActivityVariable.Description
                };
            }
        }
    }
}
