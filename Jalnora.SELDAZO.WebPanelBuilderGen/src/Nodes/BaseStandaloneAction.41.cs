/*
 * Supplies the per-property defaults, visibility rules and validity checks for a standalone action
 * node in a web panel designer. The class attributes declare the subroutines, events, variables
 * and control generated for the action, with names built from its InternalName. Each of the three
 * lookup methods switches on the property name and throws WebPanelDesignerException for any name
 * it does not handle, so a property added to the node must be added to every switch that is
 * queried for it. Defaults come from sibling values in the property bag, from the designer's
 * WebPanelDesignerSettings, or from where the node sits in the tree. Visibility and validity read
 * the same Type, RowSelection, DisableType and Condition values, so the defaults and checks must
 * stay consistent with each other.
 */
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.SDTUtils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Base;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
    [VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Preventive, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Preventive, "'E_{InternalName}'", true)]
    [ControlDef("ActionControl", ControlType_Enum.General, ControlVisibilityType_Enum.Preventive, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Preventive, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// This implementation either returns true and writes the default into value, or throws; it
        /// never returns false.
        /// </summary>
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Declared once so the settings-based cases can share it; each of those cases fetches
            // the settings again when it runs.
            WebPanelDesignerSettings settings;
            switch (propertyName)
            {
                case "AlternateText":
                    // Only image actions derive alternate text from InternalName; text actions get
                    // an empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;

                    return true;

                case "ErrorSelectMoreThanOneLineMessage":
                    // These four defaults are read from the designer-wide settings when the call
                    // is made.
                    settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorSelectMoreThanOneLineMessage;
                    return true;

                case "ErrorNoSelectLineMessage":
                    settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ErrorNoSelectLineMessage;
                    return true;

                case "RowSelectionScope":
                    settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.RowSelectionScope;
                    return true;

                case "ConfirmMessage":
                    settings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settings.ConfirmMessage;
                    return true;

                // Tooltip follows the same rule as AlternateText.
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;

                    return true;

                case "Caption":
                    // The regex inserts a space only where a lowercase letter is followed by an
                    // uppercase one: "DeleteOrder" becomes "Delete Order", "SaveAS" becomes "Save
                    // AS", and "ABCTest" is left unchanged.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;

                case "ActivityLogValue":
                    // Enter events default to no activity logging. Other events take their value
                    // from the designer settings.
                    value = EventType == EventTypeEnum.Enter ? LanviRa.Utils.ActivityLogValue.None : ActivityLogValueProperty.GetValue(FormDesigner.GetSettingsProperties());
                    return true;

                case "ActivityLogDefaultItems":
                    // Inside a grid, the default log items include the key. Elsewhere they are
                    // only the date-time and user name.
                    if (GetContainerGrid(this) != null)
                        value = ActivityLogDefaultItems.DateTime_UserName_Key;
                    else
                        value = ActivityLogDefaultItems.DateTime_UserName;
                    return true;

                case "DisableType":
                    // The default is Disable under GridColumnsNode and Hide elsewhere. IsValid
                    // rejects Disable for a text action that has a Condition.
                    if (GetParent(this) is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;

                    return true;
            }

            // The message carries both the property name and the runtime type of the node.
            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGenMessages.NodeProperty_DefaultValue_NonExisting, propertyName, GetType()));
        }

        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The owning ActionsNode is looked for at most two levels up: the direct parent or the
            // grandparent. If neither is an ActionsNode, actionsNode stays null.
            Node parent = (this as Node).GetParent<Node>();
            ActionsNode actionsNode;
            if (parent is ActionsNode)
                actionsNode = parent as ActionsNode;
            else if (parent.GetParent<Node>() is ActionsNode)
                actionsNode = parent.GetParent<Node>() as ActionsNode;
            else
                actionsNode = null;

            switch (propertyName)
            {
                case "Tooltip":
                    // When the enclosing ActionsNode shows tooltips, Tooltip is always visible.
                    // Otherwise it is hidden only under a ComboNode.
                    if (actionsNode != null && actionsNode.ShowTooltips)
                        return true;
                    return !(parent is ComboNode);
                case "Caption":
                    // Caption and AlternateText are mutually exclusive, both decided by whether
                    // Type is Image.
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);
                case "AlternateText":
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "Image":
                    // Image is visible if the ActionsNode shows images, or if the action itself is
                    // an image.
                    if (actionsNode != null && actionsNode.ShowImages)
                        return true;
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    // The multi-line error applies only to Single selection. The no-selection
                    // error below applies to any value but None. Both also require the action to
                    // be tied to a grid or freestyle.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "RowSelectionScope":
                    // Scope is offered only for Multiple selection and only when the root web form
                    // enables it.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
                        return false;
                    return IsRowSelectionScopeEnabled(FormDesigner.RootNode as WebFormNode);
                case "ConfirmMessage":
                    return (propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None);
                case "ActivityLogValue":
                    // This matches the default of None for Enter events.
                    if (EventType == EventTypeEnum.Enter)
                        return false;
                    return propertyBag.GetActivityLog().IsEnabled();
                case "ActivityLogDefaultItems":
                    // This reads the node's own ActivityLogValue, not the bag passed in.
                    return ActivityLogValue.IsIncludedDateTimeLogItem();
                case "ActivityLogItems":
                    return ActivityLogValue.IsIncludedDateTimeLogItem();

                case "DisableType":
                    {
                        // DisableType is hidden under ColumnsNode and ComboNode. Otherwise it is
                        // shown whenever a Condition object exists, even an empty one.
                        if (parent is ColumnsNode)
                            return false;
                        if (parent is ComboNode)
                            return false;

                        return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
                    }
                case "DisableImage":
                    {
                        // All four tests must pass: image type, Disable, a non-null Condition, and
                        // a non-empty Condition. IsValid uses the same combination for
                        // DisableImage.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                            return false;
                        if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
                            return false;
                        if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
                            return false;

                        return !propertyBag.GetPropertyValue<ConditionType>("Condition").IsEmpty;
                    }
                case "GenerateConfirmNoSubroutine":
                    {
                        // This reads the node's Confirm property rather than the bag.
                        return Confirm == ConfirmTypeEnum.Conditional;
                    }
            }

            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGenMessages.NodeProperty_Visible_NonExisting, propertyName, GetType()));
        }

        /// <summary>
        /// Returns false only for a rejected value. Names outside the three cases throw.
        /// </summary>
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Image":
                    {
                        // An image is required only when the action is an image. For text actions
                        // any value, including null, passes.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                            return value != null;
                        else
                            return true;
                    }
                case "DisableImage":
                    {
                        // A disable image is required only when it would be shown, under the same
                        // four conditions as the DisableImage case in IsVisibleProperty.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                            && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                            && propertyBag.GetPropertyValue<ConditionType>("Condition") != null
                            && !propertyBag.GetPropertyValue<ConditionType>("Condition").IsEmpty)
                            return value != null;
                        else
                            return true;
                    }
                case "DisableType":
                    {
                        // value must be a boxed DisableTypeEnum. A text action may not use Disable
                        // once a Condition is set, even an empty one.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
                        {
                            if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
                                return false;
                        }

                        return true;
                    }
            }

            // Unlike the other two methods, this message includes only the property name.
            throw new WebPanelDesignerException(String.Format(WebPanelBuilderGenMessages.NodeProperty_Validation_NonExisting, propertyName));
        }

        /// <summary>
        /// This base always answers false; derived actions may override it.
        /// </summary>
        public virtual bool IsComboAction { get { return false; } }

        /// <summary>
        /// Yields an empty sequence. Because it is an iterator, nothing runs until it is
        /// enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
            yield break;
        }
    }
}
