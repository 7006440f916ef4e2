namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using Jalnora.Common.Properties;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
    using LanviRa.Utils;

    #endregion

    // These attributes declare the events, controls and variables the generated page needs; names
    // with {InternalName} are expanded per node so each one gets its own filter variables.
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "ContextHelpUserControl", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "LineSeparatorUserControl", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "K2BT_ConfirmDialog", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Shared, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Shared, "'U_WizardConfirm'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.LayoutControl, ControlVisibilityType_Enum.CONTROLS, "PopOver_UC", true)]
    [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Shared, "'U_StartPage'", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
    [VariableDef("Guid")]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [MethodDef("Refresh", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Shared, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Standalone, MethodVisibilityType_Enum.Private, "Start", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
                               IVariablesGenerator,
                               IMethodsGenerator,
                               IWebFormGenerator,
                               IRulesGenerator,
                               IVariablesDefinitionGenerator,
                               IGetCommands,
                               INodeGetDefaultValue,
                               IAbstractWebFormGenerator,
                               ISelectWebFormGenerator,
                               INodeIsVisibleProperty,
                               ILanviRaPreview,
                               IHTMLFormProcessor,
                               IDynamicVariablesGenerator,
                               IPopOverGenerator,
                               IForm
    {

        /// <summary>
        /// Supplies the designer's default for each managed property; it returns true for every
        /// listed name and never returns false, throwing for the rest.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // Takes the first settings object of the designer part; First() throws if the
                    // part holds no WebPanelDesignerSettings, so the layout defaults assume the
                    // part always carries at least one.
                    value = ((List<WebPanelDesignerSettings>)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>()).First();
                    return true;
                case "WebFormGenerator":
                    // The default generator follows the knowledge base object's responsive
                    // setting: Responsive when it is activated, Standard otherwise.
                    bool IsResponsiveLayoutActivated = TypeTranslatorHelper.GetOITypeTranslator_IsResponsiveActivated((KBObject)this.Object);
                    value = IsResponsiveLayoutActivated ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.Standard;
                    return true;
                case "IncludeInMenu":
                {
                    // The cast yields null for an object that is not a WebPanel, and the next line
                    // then throws; this default assumes the node always wraps a web panel.
                    WebPanel webPanel = Object as WebPanel;
                    // A web panel with no rules, no signature list or an empty one is offered in
                    // the menu by default; any declared parameter signature turns the default off,
                    // since a menu entry cannot supply arguments.
                    value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
                    return true;
                }
                case "TransactionName":
                    // The transaction name defaults to whatever the EntityName property currently
                    // holds in the same bag, so it follows that property until set explicitly.
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                case "ActivityLogDefaultItems":
                    value = ActivityLogDefaultItems.Default;
                    return true;
                case "ActivityLogValue":
                    value = ActivityLogValue.GetValue(Object);
                    return true;
                case "ResponsiveLayoutObject":
                    value = ((List<WebPanelDesignerSettings>)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>()).First().ResponsiveLayoutObject;
                    return true;
                case "SetMasterPage":
                    value = ((List<WebPanelDesignerSettings>)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>()).First().SetAsMasterPage;
                    return true;

            }

            // Every property this node reports as having a default must be listed above; any other
            // name is treated as a programming error rather than falling back to "no default", so
            // adding a defaulted property means adding a case here.
            throw new WebPanelDesignerException(string.Format(Resources.PropertyIsNotManaged, propertyName, GetType().FullName));
        }

        /// <summary>
        /// Decides which design properties the property grid shows; every handled name returns a
        /// decision and unknown names throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "LayoutObject":
                    // Layout and ResponsiveLayoutObject are mutually exclusive: exactly one of the
                    // two is shown, chosen by the root node's generator, so switching the
                    // generator swaps which layout property appears.
                    return (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive;
                case "ResponsiveLayoutObject":
                    return (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "WizardMainPanel":
                    // The wizard main panel property is shown only when one is assigned.
                    return WizardMainPanel != null;
                case "ActivityLogValue":
                    // The value property is shown only when the activity log variable reads true
                    // from the same property bag, so it stays hidden while logging is off.
                    return ActivityLogVariable.GetValue(propertyBag);
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    // The default-items and item-list properties share one rule: they appear only
                    // once the activity log value differs from its default.
                    return ActivityLogValue.IsNotDefault();
            }

            // As with defaults, an unlisted property name throws instead of being shown or hidden,
            // so each property that asks for visibility needs its own case.
            throw new WebPanelDesignerException(string.Format(Resources.PropertyIsNotManaged, propertyName, GetType().FullName));
        }

    }

}
