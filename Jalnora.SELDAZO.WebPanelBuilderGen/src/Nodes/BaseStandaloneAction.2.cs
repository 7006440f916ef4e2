/*
 * Holds the designer rules for an abstract standalone action node: default values, when each
 * property is visible, whether a value is valid, and the click-event code it emits. The three rule
 * methods each switch on a property name. They read sibling values such as "Type", "RowSelection"
 * and "DisableType" from the property bag, look at where the node sits through its parent chain,
 * and throw for any name they do not handle. GenerateClickEventCode emits a body only for Image or
 * Text actions placed directly under a layout content node, and returns null otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.Elderen.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ClickEvent template refers to "{InternalName}_Action", the same pattern the Action
    /// VariableDef declares, so the generated click handler is tied to that variable.
    /// </summary>
    [MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.DefaultEditor, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.Program, MethodVisibilityType_Enum.DefaultEditor, "'E_{InternalName}'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'U_{InternalName}'", false)]
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.DefaultEditor, "{InternalName}_Action", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Program, MethodVisibilityType_Enum.DefaultEditor, "&{InternalName}_Action.Click", true)]
    [ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.DefaultEditor, "{InternalName}", true)]
    public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
    {
        #region NodeValidProperty
        /// <summary>
        /// Returns true for every handled name, with the default in value; any other name throws
        /// instead of returning false.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "DisableType":
                    // Text actions default to Hide. Other action types get Disable only when their
                    // parent is a GridColumnsNode, and Hide anywhere else.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                    {
                        value = DisableTypeEnum.Hide;
                        break;
                    }
                    else if (this.GetParentNode() is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    break;
                case "ErrorSelectMoreThanOneLineMessage":
                    {
                        // These defaults come from the WebPanelDesignerSettings of the part; the
                        // cast throws InvalidCastException if Part is not a FormDesignerPart.
                        var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorSelectMoreThanOneLineMessage;
                        break;
                    }
                case "RowSelectionScope":
                    {
                        var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.RowSelectionScope;
                        break;
                    }
                case "ErrorNoSelectLineMessage":
                    {
                        var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
                        value = settings.ErrorNoSelectLineMessage;
                        break;
                    }
                case "ActivityLogDefaultItems":
                    // Activity log items are incorporated by default only when the action sits
                    // inside a grid.
                    if (GetContainerGrid(this) != null)
                        value = ActivityLogDefaultItems.Incorporate;
                    else
                        value = ActivityLogDefaultItems.DoNotIncorporate;
                    break;
                case "ActivityLogValue":
                    // Enter events always default to Enter. Every other event inherits the
                    // ActivityLogValue property of the knowledge base object.
                    value = (EventType == EventTypeEnum.Enter ? ActivityLogValue.Enter :
                        ActivityLogValueProperty.GetValue(Part.KBObject));
                    break;
                case "Caption":
                    // The default caption is the internal name split at each
                    // lowercase-to-uppercase boundary, so "SaveAndClose" becomes "Save And Close"
                    // and "XMLFile" stays unchanged. A null name gives an empty caption.
                    value = properties.GetPropertyValue<string>("InternalName");
                    value = System.Text.RegularExpressions.Regex.Replace(value == null ? string.Empty : value.ToString(), "([a-z])([A-Z])", "$1 $2");
                    break;
                case "Tooltip":
                    // Only Image actions get a split-name tooltip; all other types default to an
                    // empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = properties.GetPropertyValue<string>("InternalName");
                        value = System.Text.RegularExpressions.Regex.Replace(value.ToString(), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                        value = string.Empty;
                    break;
                case "AlternateText":
                    // Alternate text follows the same rule as the tooltip: the split internal name
                    // for Image actions, empty otherwise.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = properties.GetPropertyValue<string>("InternalName");
                        value = System.Text.RegularExpressions.Regex.Replace(value.ToString(), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                        value = string.Empty;
                    break;
                default:
                    throw new WebPanelDesignerException(String.Format(Resources.UnknownProperty, propertyName, GetType()));
            }
            return true;
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Finds the enclosing ActionsNode one or two levels up, so actions inside an
            // intermediate node such as a group still see its ShowTooltips and ShowImages flags.
            ActionsNode actionsNode;
            if (this.GetParentNode() is ActionsNode)
                actionsNode = (ActionsNode)this.GetParentNode();
            else if (this.GetParentNode().GetParentNode() is ActionsNode)
                actionsNode = (ActionsNode)this.GetParentNode().GetParentNode();
            else
                actionsNode = null;

            switch (propertyName)
            {
                case "ErrorSelectMoreThanOneLineMessage":
                    // The "more than one line" message only matters for Single selection, and only
                    // when the action relates to a grid or freestyle.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    // Shown for any selection mode except None.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope applies only to Multiple selection, and only when the root web form
                    // enables it.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                        return false;
                    return IsRowSelectionScopeEnabled(Part.RootNode as WebFormNode);
                case "ActivityLogValue":
                    // Enter events hide this property, which matches GetDefaultValue fixing them
                    // to Enter.
                    if (EventType == EventTypeEnum.Enter)
                        return false;
                    return IsActivityLogEnabled(GetActivityLogValue(propertyBag));
                case "Caption":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
                case "Tooltip":
                    // Tooltip is forced visible when the enclosing ActionsNode shows tooltips;
                    // otherwise it is hidden only for members of an action group.
                    if (actionsNode != null && actionsNode.ShowTooltips)
                        return true;
                    return !(this.GetParentNode() is ActionGroupNode);
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "Image":
                    // Image is forced visible when the ActionsNode shows images; otherwise only
                    // Image actions show it.
                    if (actionsNode != null && actionsNode.ShowImages)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // Reads the node's own ActivityLogValue rather than the bag value used in the
                    // ActivityLogValue case above.
                    return IsActivityLogEnabled(ActivityLogValue);
                case "DisableType":
                    // The checks run in order. Without a condition, DisableType is hidden. Under
                    // columns or a group it is hidden; directly under ActionsNode it is shown even
                    // for Text actions. Elsewhere Text actions hide it.
                    if (String.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return false;
                    if (this.GetParentNode() is ColumnsNode)
                        return false;
                    if (this.GetParentNode() is ActionGroupNode)
                        return false;
                    if (this.GetParentNode() is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
                case "DisableImage":
                    // Requires an Image action set to Disable with a non-empty condition, the same
                    // three tests that IsValid uses before it demands a value.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return false;
                    return !String.IsNullOrEmpty(GetConditionText(propertyBag));
                default:
                    throw new WebPanelDesignerException(String.Format(Resources.UnknownProperty, propertyName, GetType()));
            }
        }

        /// <summary>
        /// Handles only DisableType, DisableImage and Image; any other name throws.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DisableType":
                    return true;
                case "DisableImage":
                    // A missing disabled image is accepted whenever the property would be hidden.
                    // It is rejected only when all three visibility conditions hold.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return true;
                    if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                        return true;
                    if (String.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return true;
                    return value != null;
                case "Image":
                    // Only Image actions need an image value; for other types any value, including
                    // null, passes.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return true;
                    return value != null;
                default:
                    throw new WebPanelDesignerException(String.Format("Unknown property {0}", propertyName));

            }
        }
        #endregion

        #region BaseStandaloneAction

        /// <summary>
        /// Defaults to false; derived actions can override it.
        /// </summary>
        public virtual bool IsComboAction
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            // yield break produces an empty sequence, not null, so callers can enumerate it
            // without a null check.
            yield break;
        }

        #endregion

		#region Generate Code Methods

        /// <summary>
        /// The attribute name matches the ClickEvent MethodDef on the class, which binds this
        /// method to that declared method.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("ClickEvent")]
        public string GenerateClickEventCode()
        {
            // Each guard returns null, meaning no click code. Enter events, group members and
            // OK/Cancel confirm actions are excluded first.
            if (this.EventType == EventTypeEnum.Enter)
                return null;
            if (GetParentNode() is ActionGroupNode)
                return null;
            ActionsNode actions = this.GetParentNode() as ActionsNode;
            if (actions != null && ActionsNode.IsOkCancelConfirmAction(actions))
                return null;
            // After those exclusions, only actions whose direct parent is a LayoutContentNode
            // continue.
            if (!(this.GetParentNode() is LayoutContentNode))
                return null;
            // Of those, only Image and Text action types produce a body; any other type returns
            // null.
            if (this.GetNodeType() == ActionTypeEnum.Image || this.GetNodeType() == ActionTypeEnum.Text)
                return GenerateMainMethodContentForAction();
            return null;
        }

        #endregion
    }
}
