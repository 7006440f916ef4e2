/*
 * Supplies the designer-side property behaviour of a standalone action node: default values,
 * visibility and validity of its named properties, plus the form variables it needs. The three
 * property methods each switch on the property name and throw WebPanelDesignerException for any
 * name they do not handle. Defaults come from InternalName, the Type property, the kind of parent
 * node and the part's WebPanelDesignerSettings. GetVariables finds the governing actions node and
 * action group, setting ActionGroup if it is unset, and yields a previous-value variable only for
 * ItemChanged actions.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Artech.Architecture.Common;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Shared;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.GXplorer.Common.Data;
using DataColumn = Jalnora.SELDAZO.WebPanelBuilderGen.Data.DataColumn;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType.Standard, ControlVisibilityType.Hide, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType.Subroutine, MethodVisibilityType.Hide, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("ClickEvent", MethodType.Event, MethodVisibilityType.Hide, "&{InternalName}_Action.Click", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType.Subroutine, MethodVisibilityType.Show, "'U_{InternalName}'", false)]
    [MethodDef("ConfirmNo", MethodType.Subroutine, MethodVisibilityType.Show, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType.Event, MethodVisibilityType.Hide, "'E_{InternalName}'", true)]
    [VariableDef("Action", VariableVisibilityType.Hide, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Every handled name assigns value and returns true, and unknown names throw, so this
        /// method never returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Caption":
                    // Inserts a space wherever a lowercase letter is followed by an uppercase one,
                    // e.g. "GoToURLPage" becomes "Go To URLPage"; digits and runs of capitals are
                    // left as they are.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;
                case "AlternateText":
                    // Only image actions get a generated alternate text; every other Type gets an
                    // empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "Tooltip":
                    // Tooltip follows the same rule as AlternateText: generated text for images,
                    // empty otherwise.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "DisableType":
                    // Text actions default to Hide wherever they are; a non-text action directly
                    // under a GridColumnsNode defaults to Disable, and any other non-text action
                    // defaults to Hide.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text)
                        value = DisableTypeEnum.Hide;
                    else if (Parent is GridColumnsNode)
                        value = DisableTypeEnum.Disable;
                    else
                        value = DisableTypeEnum.Hide;
                    return true;
                case "ConfirmMessage":
                    // These settings-based defaults are read from the part's
                    // WebPanelDesignerSettings on each call, so a change to the settings affects
                    // later defaults.
                    WebPanelDesignerSettings settingsPropertiesConfirm = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsPropertiesConfirm.DefaultConfirmMessage;
                    return true;
                case "RowSelectionScope":
                    WebPanelDesignerSettings settingsPropertiesScope = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsPropertiesScope.DefaultRowSelectionScope;
                    return true;
                case "ErrorSelectMoreThanOneLineMessage":
                    WebPanelDesignerSettings settingsPropertiesMoreThanOne = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsPropertiesMoreThanOne.DefaultErrorSelectMoreThanOneLineMessage;
                    return true;
                case "ErrorNoSelectLineMessage":
                    WebPanelDesignerSettings settingsPropertiesNoSelect = Part.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = settingsPropertiesNoSelect.DefaultErrorNoSelectLineMessage;
                    return true;
                case "ActivityLogDefaultItems":
                    // Actions inside a grid default to logging the item; actions outside any grid
                    // get NoAuto.
                    if (GetContainerGrid(this) != null)
                        value = ActivityLogDefaultItems.Item;
                    else
                        value = ActivityLogDefaultItems.NoAuto;
                    return true;
                case "ActivityLogValue":
                    // Enter events never take the KB object's activity-log value; they default to
                    // Empty.
                    value = EventType == EventTypeEnum.Enter ? ActivityLogValue.Empty : ActivityLogProperties.ActivityLogValue.GetValue(Part.KBObject);
                    return true;
                default:
                    // Unknown property names are an error rather than a missing default.
                    throw new WebPanelDesignerException(string.Format(Resources.Property_Default_ValueNotDefined, propertyName, GetType()));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Looks at the parent first, then the grandparent; the result may be null, which the
            // Tooltip and Image cases check before use.
            ActionsNode actionsNode = Parent as ActionsNode ?? Parent.Parent as ActionsNode;
            switch (propertyName)
            {
                case "AlternateText":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "DisableType":
                    // Checks run in order: with no condition text DisableType is hidden; under
                    // columns or action groups it stays hidden even with a condition; under an
                    // ActionsNode it shows for any Type; elsewhere it shows only for non-text
                    // actions.
                    if (string.IsNullOrWhiteSpace(GetConditionText(propertyBag)))
                        return false;
                    if (Parent is ColumnsNode || Parent is ActionGroupNode)
                        return false;
                    if (Parent is ActionsNode)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
                case "Caption":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return false;
                    return true;
                case "Tooltip":
                    // An enclosing ActionsNode with UseTooltips shows the tooltip even inside an
                    // action group; otherwise group members hide it.
                    if (actionsNode != null && actionsNode.UseTooltips)
                        return true;
                    return !(Parent is ActionGroupNode);
                case "ConfirmMessage":
                    return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
                case "GenerateConfirmNoSubroutine":
                    // Reads the node's own Confirm member instead of the property bag used by the
                    // ConfirmMessage case.
                    return Confirm == ConfirmTypeEnum.Conditional;
                case "RowSelection":
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorNoSelectLineMessage":
                    // With no row selection there is nothing to complain about, so the message is
                    // hidden.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
                        return false;
                    return IsStandaloneActionRelatedToGridOrFreestyle;
                case "ErrorSelectMoreThanOneLineMessage":
                    // The "more than one line" message only matters when Single selection is
                    // required.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single)
                        return IsStandaloneActionRelatedToGridOrFreestyle;
                    return false;
                case "RowSelectionScope":
                    // The scope choice appears only for Multiple selection and only when the form
                    // holds more than one grid.
                    if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple)
                        return WebFormHelper.HasMultipleGrids(Part.RootNode as WebFormNode);
                    return false;
                case "Image":
                    if (actionsNode != null && actionsNode.UseImages)
                        return true;
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
                case "DisableImage":
                    // Same three conditions IsValid uses for DisableImage, so the property is
                    // required exactly when it is visible.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && !string.IsNullOrEmpty(GetConditionText(propertyBag));
                case "ActivityLogItems":
                case "ActivityLogDefaultItems":
                    // Both activity-log item properties share one visibility rule based on the
                    // current ActivityLogValue.
                    return ActivityLogValue.UsesEntityOrSDTProperty();
                case "ActivityLogValue":
                    // Enter events have no activity-log value to edit, matching the Empty default
                    // above.
                    if (EventType == EventTypeEnum.Enter)
                        return false;
                    return ActivityLogHelper.GetActivityLogSettings(propertyBag).IsEnabled;
                default:
                    throw new WebPanelDesignerException(string.Format(Resources.Property_IsHidden_PropNotDefined, propertyName, GetType()));
            }
        }

        /// <summary>
        /// Image is required only for image actions, DisableImage only under its visibility
        /// conditions; DisableType always passes, and unknown names throw with just the property
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "DisableType":
                    return true;
                case "Image":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        return (value != null);
                    return true;
                case "DisableImage":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
                        && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable
                        && !string.IsNullOrEmpty(GetConditionText(propertyBag)))
                        return (value != null);
                    return true;
                default:
                    throw new WebPanelDesignerException(string.Format(Resources.Property_IsValid_PropertyNotDefined, propertyName));
            }
        }

        /// <summary>
        /// Overridable flag; standalone actions are not combo actions unless a subclass says so.
        /// </summary>
        public virtual bool IsComboAction => false;

        /// <summary>
        /// An iterator, so none of this body runs, including the ActionGroup assignment, until the
        /// result is enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // An ActionsNode ancestor wins; otherwise the action-groups setting of the nearest
            // ActionGroupNode ancestor is used.
            ActionsNode actionGroupNode;
            if (GetFirstAncestorOrSelf<ActionsNode>(this) != null)
                actionGroupNode = GetFirstAncestorOrSelf<ActionsNode>(this);
            else
                actionGroupNode = GetFirstAncestorOrSelf<ActionGroupNode>(this).GetActionSpecificSetting<ActionsNode>(WebPanelModel.ActionsSettingsNamesForGXL.ActionGroupsCollection);

            if (ActionGroup == null)
            {
                // The pair's value is always 0, so the lookup name is always "ActionGroup0"; the
                // key from varPart is not part of the name.
                KeyValuePair<string, int> keyValuePair = new KeyValuePair<string, int>(varPart.KeyOrNull, 0);
                ActionGroup = actionGroupNode.ActionGroupGroup.Get<ActionGroupNode>("ActionGroup" + keyValuePair.Value.ToString());
            }

            // Actions run inside a sub-group get no variables from this node.
            if (ActionGroup.IsActionExecutedInSubGroup(this))
            {
                yield break;
            }

            // ItemChanged actions need exactly one variable holding the previous value, named with
            // the sub-grid name of the resolved actions node; other event types yield nothing.
            if (EventType == BaseStandaloneAction.EventTypeEnum.ItemChanged)
            {
                yield return new FormVariable(varPart, BaseStandaloneAction.PreviousValueVariableNameFormat, BaseStandaloneAction.PreviousValueVariableType, actionGroupNode.GetSubGridname(), true);
                yield break;
            }
        } 
    }
}
