/*
 * For a standalone action node in the web panel designer, this part of the class supplies default
 * values for the node's properties and decides whether each property is shown. GetDefaultValue
 * takes defaults from the container's WebPanelDesignerSettings, from other values in the property
 * bag, or from where the node sits in the tree. IsVisibleProperty decides visibility from the
 * bag's Type, RowSelection, DisableType and Confirm values and from the node's parent. Both
 * methods switch on the property name, and a name with no case makes either one throw
 * WebPanelDesignerException rather than return.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.ActionBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Code.Parse;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.Common.Helpers.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.TemplateControl, ControlVisibilityType_Enum.Public_SetVisibleFalse_ChangeType, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Publish, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.StructureAttribute, "{InternalName}_Action", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.SubroutinesOnly, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.SubroutinesOnly, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Publish, "'E_{InternalName}'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Every handled name returns true with its default in value. Unhandled names reach the
        /// throw after the switch, so this implementation never returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "RowSelectionScope":
                    // The settings are fetched from ContainerObject again in each case that needs
                    // them. No copy is kept on the node.
                    WebPanelDesignerSettings webPanelSettings = ContainerObject.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.RowSelection;
                    return true;

                case "ErrorNoSelectLineMessage":
                    webPanelSettings = ContainerObject.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ErrorNoSelectLineMessage;
                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    webPanelSettings = ContainerObject.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ErrorSelectMoreThanOneLineMessage;
                    return true;

                case "TransactionName":
                    // The default follows whatever EntityName currently holds in the same bag.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "Caption":
                    // A space goes between each lowercase letter and the capital after it, so
                    // "CustomerList" becomes "Customer List". Runs of capitals are left alone, so
                    // "URLLink" stays unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "Tooltip":
                    // Only Image actions get a tooltip default, built from the split InternalName.
                    // Every other type gets an empty string.
                    value = (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;

                case "ConfirmMessage":
                    webPanelSettings = ContainerObject.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ConfirmMessage;
                    return true;

                case "AlternateText":
                    value = (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;

                case "DisableType":
                    // For example, an Image action whose parent is GridColumnsNode defaults to
                    // Disable. A Text action, or any action outside a grid column, defaults to
                    // Hide.
                    value = (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && this.Parent is GridColumnsNode) ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
                    return true;

                case "ActivityLogValue":
                    // Enter events never log by default. Every other event type inherits the web
                    // form's ActivityLogValue default.
                    value = (this.EventType == EventTypeEnum.Enter) ? ActivityLogValue.None : this.WebForm.GetDefaultValue<ActivityLogValue>("ActivityLogValue");
                    return true;

                case "ActivityLogDefaultItems":
                    // Without a container grid, the default is to log after confirmation.
                    value = (GetContainerGrid(this) == null) ? ActivityLogDefaultItems.CustomLogAfterConfirm : ActivityLogDefaultItems.CustomLogValue;
                    return true;

            }

            // Reached only when no case above matched propertyName.
            throw new WebPanelDesignerException(MessagesPropertiesGenerator.GetMessageForProperty(MessagesProperties.PROPERTY_NO_DEFAULT_VALUE, propertyName, this.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // This holds the parent or grandparent when that node is an ActionsNode, and null
            // otherwise. Only the Tooltip and ActivityLogValue case reads it.
            ActionsNode actionNode = (this.Parent is ActionsNode) ? (ActionsNode)this.Parent : ((this.Parent.Parent is ActionsNode) ? (ActionsNode)this.Parent.Parent : null);

            switch (propertyName)
            {
                case "RowSelection":
                    return this.IsStandaloneActionRelatedToGridOrFreestyle;

                case "ErrorNoSelectLineMessage":
                    // The error is shown only when some row selection is set and the action
                    // relates to a grid or freestyle.
                    return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle);

                case "ErrorSelectMoreThanOneLineMessage":
                    return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle);

                case "RowSelectionScope":
                    // Unlike the error messages, this does not also require the grid or freestyle
                    // relation.
                    return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple);

                case "Image":
                case "AlternateText":
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

                case "Caption":
                    // Caption and Image/AlternateText are never visible together, since each
                    // depends on the opposite Type test.
                    return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

                case "Tooltip":
                case "ActivityLogValue":
                    // An Image action shows these only when an ActionsNode sits within two levels
                    // above it. Any other type shows them unless it is Text. For example, an Image
                    // action directly in a grid column hides them, and a Text action always hides
                    // them.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? actionNode != null : !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text);

                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

                case "DisableType":
                    // All of these must hold: a non-empty condition, a parent that is neither
                    // ColumnsNode nor ActionGroupNode, and either an ActionsNode parent or a type
                    // other than Text.
                    return !string.IsNullOrEmpty(this.GetConditionText(propertyBag)) && !(this.Parent is ColumnsNode) && !(this.Parent is ActionGroupNode) && (this.Parent is ActionsNode || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text);

                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    return (this.Parent is ColumnsNode && this.IsStandaloneActionRelatedToGridOrFreestyle);

                case "GenerateConfirmNoSubroutine":
                    // This reads the node's own Confirm member, not the Confirm value in
                    // propertyBag that the ConfirmMessage case reads.
                    return this.Confirm == ConfirmTypeEnum.Conditional;

                case "DisableImage":
                    // All three must hold: the action is an Image, DisableType is Disable, and a
                    // condition is present.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable && !string.IsNullOrEmpty(this.GetConditionText(propertyBag));

                default:
                    // Unlike GetDefaultValue, the throw for unknown names sits inside the switch
                    // as its default case.
                    throw new WebPanelDesignerException(MessagesPropertiesGenerator.GetMessageForProperty(MessagesProperties.PROPERTY_NO_IS_VISIBLE_PROPERTY, propertyName, this.Name));

            }
        }

    }
}
