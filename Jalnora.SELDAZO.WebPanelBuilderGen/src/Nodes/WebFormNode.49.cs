/*
 * Defines part of the root designer node for a web panel's form: the class attributes declare the
 * variables, controls and events it contributes, and the members expose the activity log settings
 * and answer the designer's default-value and visibility queries. Activity log items are kept in
 * the node's property bag, and the log class is read and written through its own property
 * definition. GetDefaultValue and IsVisibleProperty each dispatch on the property name with exact,
 * case-sensitive string comparisons, and both throw WebPanelDesignerException for any name they do
 * not list. Some defaults read designer settings from the owning part. The generator default
 * decides which of the two layout properties IsVisibleProperty shows.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Linq;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.UI;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.HtmlTable;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using LanviRa.Utils;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node type "WebForm", with its icon, and uses the Title property as its
    // caption. Each VariableDef, ControlDef and MethodDef attribute takes a key as its first
    // argument and, in most entries, a generator kind or visibility and a differing object name;
    // for example, StepCompleted is declared as WizardStepCompleted and ContextualHelpControlsList
    // as ControlsList. Some entries pass false as a trailing argument. Several variable names
    // embed an {InternalName} token.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.WebGenerator, "ServerDateVariable")]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.WebGenerator, "ServerNowVariable")]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.WebGenerator, "WizardData")]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.WebGenerator, "GridStateFilterValue")]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.WebGenerator, "TrnContextAtt", false)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.WebGenerator, "GridStateKey")]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.NoGenerator, "GridState")]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.WebGenerator, "SavedGridView")]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.WebGenerator, "WizardItemIndex")]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.WebGenerator, "WizardStepCompleted")]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.WebGenerator, "WizardMainSDT")]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.WebGenerator, "WizardItemInCollection")]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.WebGenerator, "TrnContext", false)]
    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.WebGenerator, "ConfirmMessage")]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.NoGenerator, "ControlsList")]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WebGenerator, "ControlsListItem")]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.NoGenerator, "ConfirmationSubId")]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.NoGenerator, "ActivityList")]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.NoGenerator, "ActivityListItem")]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.WebGenerator, "ConfirmationRequired")]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.NoGenerator, "InCollection")]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.WebGenerator, "Window", false)]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.WebGenerator, "Message", false)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.NoGenerator, "MultiRowCurrentIndex")]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.NoGenerator, "LineSeparatorControlsList")]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WebGenerator, "LineSeparatorControlsListItem")]
    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.WebGenerator, "HttpRequest", false)]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WebGenerator, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.WebGenerator, "MultipleFilterItem_{InternalName}")]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WebGenerator, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.WebGenerator, "GridColumnSelectedByDefault")]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.WebGenerator, "GridColumn")]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.WebGenerator, "ModalWindowOrigin")]
    [MethodDefAttribute("Refresh", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDefAttribute("Start", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.WebGenerator, "ModalEventReturnValues")]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.WebGenerator, "ModalEventProgramName")]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.WebGenerator, "GridConfiguration")]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.WebGenerator, "CurrentColumn")]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.WebGenerator, "GridColumns")]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.WebGenerator, "PopOverSelectedUrl")]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.WebGenerator, "FoundColumn")]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.WebGenerator, "AttributeName")]
    [VariableDefAttribute("Session")]
    [VariableDefAttribute("OutFile")]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.WebGenerator, "ColumnTitle")]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.WebGenerator, "PopOverControls")]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.WebGenerator, "PopOverControlsItem")]
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "K2BT_ConfirmDialog")]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "K2BT_ModalWindow")]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "ContextHelpUserControl")]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "LineSeparatorUserControl")]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "Table_LineSeparator_ContextHelp_Container")]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "PopOver_Section")]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "PopOver_UC")]
    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "K2BT_ModalWindowComponent")]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.NoGenerator, ControlVisibilityType_Enum.NonInheritedUserControl, "PopOver_WC")]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "K2BT_ModalWindow.OnClose")]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent")]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent")]
    [MethodDefAttribute("StartPage", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.NonInheritedUserControl, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.NonInheritedUserControl, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.EventGenerator, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.NonInheritedUserControl, "GlobalEvents.SELDAZO_WizardConfirm")]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.NonInheritedUserControl, "'ConfirmYes'")]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.CodeGenerator, MethodVisibilityType_Enum.NonInheritedUserControl, "'ConfirmNo'")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Stored in the property bag under the key "ActivityLogItems", and this key must match the
        // name IsVisibleProperty checks. Its visibility is resolved against ActivityLogValue, so
        // the collection is only shown when the activity log is enabled.
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ActivityLogValue")]
        [Category("SELDAZO Activity Log")]
        [Description("Activity log items")]
        public ActivityLogItemsCollection ActivityLogItems
        {
            get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
            set { SetPropertyValue("ActivityLogItems", value); }
        }

        // Unlike ActivityLogItems, this property goes through the
        // WebFormNodeActivityLogClassProperty singleton for both reads and writes, so any
        // defaulting or validation belongs to that definition, not to this node.
        [NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
        public string ActivityLogClass
        {
            get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(this); }
            set { WebFormNodeActivityLogClassProperty.Instance.SetValue(this, value); }
        }

        // Always returns true for a recognised name and never returns false; for any other name it
        // throws, so callers may only ask for the eight names handled here.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "ActivityLogDefaultItems")
            {
                // The default for ActivityLogDefaultItems is None, so no default activity log
                // items are preselected.
                value = ActivityLogDefaultItems.None;
                return true;
            }
            else if (propertyName == "ActivityLogValue")
            {
                // The default is taken from the KB object that owns this part, not from this
                // node's property bag, so a form starts with its object's activity log setting.
                value = ActivityLogValueProperty.Instance.GetValue(Part.KBObject);
                return true;
            }
            else if (propertyName == "SetMasterPage")
            {
                // SetMasterPage, ResponsiveLayoutObject and LayoutObject all read
                // WebPanelDesignerSettings from the part. The cast requires the part to be a
                // FormDesignerPart; any other part type raises an invalid cast exception.
                value = SetMasterPage(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
                return true;
            }
            else if (propertyName == "ResponsiveLayoutObject")
            {
                value = ResponsiveLayout(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
                return true;
            }
            else if (propertyName == "LayoutObject")
            {
                value = Layout(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
                return true;
            }
            else if (propertyName == "IncludeInMenu")
            {
                WebPanel wp = Part.KBObject as WebPanel;
                // Evaluates to true only when the web panel has no parameter signatures. For
                // example, null Rules gives true, an empty Signatures list gives true, and one
                // signature gives false. The part's object must be a WebPanel here, because wp is
                // used without a null check.
                value = (wp.Rules == null || wp.Rules.Signatures == null || wp.Rules.Signatures.Count() == 0);
                return true;
            }
            else if (propertyName == "WebFormGenerator")
            {
                bool starterKit = IsStarterKit(Part.KB);
                // A starter-kit knowledge base defaults to SharpBoardWebForm and any other
                // defaults to WebFormWithLayout. This choice then controls which layout property
                // IsVisibleProperty shows.
                value = starterKit ? WebFormGenerators_Enum.SharpBoardWebForm : WebFormGenerators_Enum.WebFormWithLayout;
                return true;
            }
            else if (propertyName == "TransactionName")
            {
                // Taken from the EntityName value in the property bag supplied by the caller, not
                // from this node's own properties.
                value = properties.GetPropertyValue<string>("EntityName");
                return true;
            }

            // Reached for any name not matched above; the message includes both the requested
            // property name and this node's name.
            throw new WebPanelDesignerException(String.Format(Resources.EXCEPTION_GetDefaultValueForPropertyNotFound, propertyName, Name));
        }

        #region INodeIsVisibleProperty Members
        // Uses the same name dispatch as GetDefaultValue and throws for any name not listed, so
        // the two methods must be kept in step when a property is added.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // ActivityLogDefaultItems and ActivityLogItems share one rule: they are visible only
            // while ActivityLogValue enables the activity log.
            if (propertyName == "ActivityLogDefaultItems")
                return ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
            else if (propertyName == "ActivityLogItems")
                return ActivityLogHelper.IsActivityLogEnabled(ActivityLogValue);
            else if (propertyName == "ActivityLogValue")
                return ActivityLogValueProperty.Instance.IsVisibleProperty(propertyBag);
            else if (propertyName == "WizardMainPanel")
                return WizardMainPanel != null;
            else if (propertyName == "ResponsiveLayoutObject")
                return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SharpBoardWebForm;
            else if (propertyName == "LayoutObject")
                return (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SharpBoardWebForm;
            else
                throw new WebPanelDesignerException(String.Format(Resources.EXCEPTION_IsVisibleForPropertyNotFound, propertyName, Name));
        }
        #endregion
    }
}
