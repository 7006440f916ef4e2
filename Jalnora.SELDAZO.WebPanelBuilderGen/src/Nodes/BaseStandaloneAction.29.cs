/*
 * Supplies the defaults, visibility rules and validation for the properties of a standalone action
 * node in a web panel designer, and the variables that node adds. The class attributes declare the
 * events, button control and variables to generate, with names built from the node's InternalName.
 * GetDefaultValue, IsVisibleProperty and IsValid each switch on the property name and throw
 * WebPanelDesignerException for any name they do not handle, so a new property must get a case in
 * every switch that will be asked about it. Several answers depend on the kind of parent node
 * (ActionsParentNode) or on web panel settings read through ActivityDesignerNode cast to
 * FormDesignerPart.
 */
using System;
using System.Collections.Generic;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Extensions.Activity;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ConfirmNo", MethodType_Enum.@event, MethodVisibilityType_Enum.@private, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.@event, MethodVisibilityType_Enum.@public, "'E_SetRowPosition({InternalName})'", true)]
    [ControlDef("ActionControl", ControlType_Enum.button, ControlVisibilityType_Enum.@public, "{InternalName}", true)]
    [MethodDef("UserSub", MethodType_Enum.@event, MethodVisibilityType_Enum.@private, "'U_{InternalName}'", false)]
    [MethodDef("ClickEvent", MethodType_Enum.button, MethodVisibilityType_Enum.@public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.button, MethodVisibilityType_Enum.@public, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.@public, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Returns true for every name it handles and throws for any other name, so callers never
        /// see false from this implementation.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "AlternateText":
                    // The regex puts a space between a lowercase letter and the uppercase letter
                    // after it, so "DeleteItem" gives "Delete Item". Non-image actions get an
                    // empty alternate text.
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;
                case "Caption":
                    // Always derived from InternalName, e.g. "SaveAndClose" gives "Save And
                    // Close". Runs of capitals with no lowercase letter before them, as in
                    // "HTMLView", are left unsplit.
                    value = properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2");
                    return true;
                case "DisableType":
                    // Text actions always hide. Other types are disabled rather than hidden only
                    // when the parent node is a GridColumnsNode.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                        value = DisableTypeEnum.Hide;
                    else
                        value = ActionsParentNode is GridColumnsNode ? DisableTypeEnum.Disable : DisableTypeEnum.Hide;
                    return true;
                case "Tooltip":
                    value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? properties.GetPropertyValue<string>("InternalName").RegexReplace("([a-z])([A-Z])", "$1 $2") : string.Empty;
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ActivityLogDefaultItems":
                    // Defaults to the grid item set when GetContainerGrid finds a grid for this
                    // node, otherwise to the form item set.
                    value = GetContainerGrid(this) != null ? ActivityLogDefaultItems.GridItems : ActivityLogDefaultItems.FormItems;
                    return true;
                case "ActivityLogValue":
                    // Enter events never log by default. Other events take the ActivityLogValue
                    // property from the web panel settings.
                    value = (this.EventType == EventTypeEnum.Enter) ? ActivityLogValue.None : WebPanelDesignerSettings.ActivityLogValueProperty.GetValue((IPropertyBag)((FormDesignerPart)ActivityDesignerNode).Settings);
                    return true;
                case "ErrorNoSelectLineMessage":
                {
                    // This case and the three after it read their defaults from the
                    // WebPanelDesignerSettings of the designer part. The cast throws
                    // InvalidCastException if ActivityDesignerNode is not a FormDesignerPart.
                    var webPanelSettings = ((FormDesignerPart)ActivityDesignerNode).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ActionErrorNoSelectLineMessage;
                    return true;
                }
                case "ErrorSelectMoreThanOneLineMessage":
                {
                    var webPanelSettings = ((FormDesignerPart)ActivityDesignerNode).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ActionErrorSelectMoreThanOneLineMessage;
                    return true;
                }
                case "ConfirmMessage":
                {
                    var webPanelSettings = ((FormDesignerPart)ActivityDesignerNode).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ActionConfirmMessage;
                    return true;
                }
                case "RowSelectionScope":
                {
                    var webPanelSettings = ((FormDesignerPart)ActivityDesignerNode).GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ActionRowSelectionScope;
                    return true;
                }
            }

            // Reached only for property names with no case above.
            throw new WebPanelDesignerException(string.Format(WebPanelDesignerNodesMessages.DefaultValueNotDefinedProperty, propertyName, Name));
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Resolves to the parent when it is an ActionsNode, otherwise to the grandparent when
            // that is one, otherwise null. ActionsParentNode itself must be non-null here.
            var actionsNode = ActionsParentNode is ActionsNode ? (ActionsNode)ActionsParentNode : ActionsParentNode.Parent as ActionsNode;

            switch (propertyName)
            {
                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Uses this node's own ActivityLogValue, not the value in propertyBag.
                    return ActivityLogValue.IsEnabled();
                case "ActivityLogValue":
                    if (EventType == EventTypeEnum.Enter)
                        return false;
                    // Enter events never show the log value. Other events show it only when there
                    // are log items to choose from.
                    return propertyBag.GetActivityLogItems().HasItems();
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                case "DisableImage":
                    // Needs all three conditions. IsValid applies the same test so that a hidden
                    // DisableImage never fails validation.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && !string.IsNullOrEmpty(GetConditionText(propertyBag));
                case "DisableType":
                    // Order matters. A missing condition hides the property first, then column and
                    // group parents hide it, and a direct ActionsNode parent shows it whatever the
                    // Type. Only other parents fall through to the Type check, where Text stays
                    // hidden, which matches the Text default of Hide.
                    if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
                        return false;
                    if (ActionsParentNode is ColumnsNode || ActionsParentNode is ActionGroupNode)
                        return false;
                    if (ActionsParentNode is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
                case "ErrorNoSelectLineMessage":
                    // Shown for both Single and Multiple selection, because either can leave no
                    // line selected.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    // Only Single selection can fail by having more than one line selected.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
                case "GenerateConfirmNoSubroutine":
                    // Reads the node's Confirm property rather than the value in propertyBag.
                    return Confirm == ConfirmTypeEnum.Conditional;
                case "Image":
                    // When the enclosing actions node requires an image, the property is shown
                    // whatever the action Type.
                    if (actionsNode != null && actionsNode.IsImageRequired)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Tooltip":
                    if (actionsNode != null && actionsNode.IsTooltipRequired)
                        return true;
                    // With no tooltip requirement, only actions inside an ActionGroupNode hide the
                    // tooltip.
                    return !(ActionsParentNode is ActionGroupNode);
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Requires Multiple selection and a root WebFormNode that allows multiple row
                    // selection.
                    return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple
                        && (((FormDesignerPart)ActivityDesignerNode).RootNode as WebFormNode).AllowsMultipleRowSelection();
                default:
                    throw new WebPanelDesignerException(string.Format(WebPanelDesignerNodesMessages.UnknownPropertyFromIsVisible, propertyName, Name));
            }
        }

        /// <summary>
        /// A null value means that nothing was set.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    // An image is required only for Image actions, so null is accepted for every
                    // other Type.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return true;
                    return value != null;
                case "DisableImage":
                    // Exempts every case in which IsVisibleProperty would hide DisableImage.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
                        || propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable
                        || string.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return true;
                    return value != null;
                case "DisableType":
                    return true;
            }

            // The message for unknown names carries only the property name, not the node name.
            throw new WebPanelDesignerException(string.Format(WebPanelDesignerNodesMessages.UnknownPropertyFromIsValid, propertyName));
        }

        /// <summary>
        /// Subclasses that act as combo actions override this to return true.
        /// </summary>
        public virtual bool IsComboAction { get { return false; } }

        #region Variables
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Lazy iterator. It yields a single Activity variable only when the part's node is an
            // ActionsNode or ActionGroupNode, and an empty sequence for any other node.
            if ((variablesPart.Node as ActionsNode) != null
                || (variablesPart.Node as ActionGroupNode) != null)
            {
                yield return new Activity(this);
            }
        }
        #endregion
    }
}
