/*
 * Declares the root designer node for a web panel form, whose class-level attributes register the
 * generated controls, methods and variables, each under a key and a target name. The two methods
 * shown answer property-bag queries. GetDefaultValue fills in defaults for a fixed set of property
 * names, and IsVisibleProperty decides which of those properties the designer shows. Both read
 * shared state: the designer part's WebPanelDesignerSettings, the underlying WebPanel object and
 * the root node's own properties. The generator default comes from the AsPanel setting. The
 * visibility of LayoutObject versus ResponsiveLayoutObject then follows from whichever generator
 * value is in effect.
 */
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.DeepTraversal;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework.UDMProperties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties.Defaults;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.News;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Utils = LanviRa.Utils;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Control Defs
    // Each ControlDef maps the key in its first argument to the control name in its fourth. For
    // example, PopOverSection becomes PopOver_Section and ButtonConfirmYes becomes
    // I_ButtonConfirmYes. The MethodDef and VariableDef lists below follow the same key-to-name
    // pattern, and some variable names include an {InternalName} placeholder.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.RenameWithMethod,
        ControlVisibilityType_Enum.Control, "PopOver_UC", true)]
    #endregion

    #region Method Defs
    [MethodDef("PopOverClearComponent", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method_Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Defined,
        MethodVisibilityType_Enum.Event_Protected, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method_Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Defined,
        MethodVisibilityType_Enum.Event_Protected, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Defined,
        MethodVisibilityType_Enum.Event_Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method, "'ConfirmNo'", true)]
    [MethodDef("Refresh", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method_Private, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Defined,
        MethodVisibilityType_Enum.Event_Protected, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.RenameWithMethod,
        MethodVisibilityType_Enum.Method_Private, "Start", false)]
    #endregion

    #region Variable Defs
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Global_Private, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Global_Private, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Global_Private, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Global_Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Global_Private, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Global_Protected, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Global_Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Global_Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Global_Private, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Global_Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Global_Private, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Global_Private, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global_Protected, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global_Protected, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Global_Protected, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global_Protected, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Global_Private, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global_Protected, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Global_Protected, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Global_Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global_Protected, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Global_Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Global_Private, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Global_Private, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Global_Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Global_Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Global_Private, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Global_Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Global_Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Global_Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Global_Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Global_Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Global_Private, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Global_Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Global_Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Global_Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Global_Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Global_Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Global_Private, "PopOverSelectedUrl", true)]
    #endregion

    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
        INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
        IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Default Values
        // Supplies the default for a property the bag has no explicit value for, writing it to
        // value and returning true. Every name it does not recognise ends in an exception, so the
        // method never returns false. A caller must therefore ask only for the names handled here.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            // The defaults come from different sources: the KB object's rules, another property in
            // the same bag, the KB object read as a property bag, the designer settings, or a
            // fixed enum value.
            switch (propertyName)
            {
                // IncludeInMenu is on by default for panels that take no parameters.
                case "IncludeInMenu":
                    WebPanel webPanel = DesignerPart.KBObject as WebPanel;
                    // The expression is true when the rules, or their signatures, are missing or
                    // empty. With Rules null or zero signatures the default is true, and with one
                    // signature it is false. The null checks are ordered so that Count is read
                    // only after both objects are known to exist.
                    value = (webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0);
                    return true;
                // TransactionName mirrors whatever EntityName currently holds in the same property
                // bag. A bag whose EntityName is "Customer" therefore defaults TransactionName to
                // "Customer".
                case "TransactionName":
                    value = properties.GetPropertyValue<string>("EntityName");
                    return true;
                // ActivityLogValue is read from the KB object itself, cast to a property bag,
                // rather than from the node's own bag. The object-level setting is what gets
                // inherited.
                case "ActivityLogValue":
                    value = Utils.ActivityLogSettings.ActivityLogValueProperty.GetValue((Jalnora.Common.Properties.IPropertyBag) DesignerPart.KBObject);
                    return true;
                // The generator default follows the designer settings. AsPanel set to true yields
                // React, and false yields Tradition. IsVisibleProperty later uses this value to
                // choose which layout property to show.
                case "WebFormGenerator":
                    value = (((FormDesignerPart) this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AsPanel ? WebFormGenerators_Enum.React : WebFormGenerators_Enum.Tradition);
                    return true;
                // Default items start as Undefined, so no preset list of activity log entries is
                // selected.
                case "ActivityLogDefaultItems":
                    value = Utils.ActivityLogDefaultItems.Undefined;
                    return true;
                // Both layout defaults are read from the same WebPanelDesignerSettings object.
                // Each generator therefore starts from the settings-level layout that matches it.
                case "ResponsiveLayoutObject":
                    value = ((FormDesignerPart) this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
                    return true;
                case "LayoutObject":
                    value = ((FormDesignerPart) this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().Layout;
                    return true;
            }
            // The message includes both the unsupported property name and this node's
            // InternalName, so the failing lookup can be traced to a specific node.
            throw new WebPanelDesignerException(string.Format(WebPanel_Resources.DefaultValueNotSupported, propertyName, this.InternalName));
        }
        #endregion

        #region IsVisible
        // Returns whether the designer shows a property. As with defaults, any name not listed
        // here throws instead of returning false.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Several cases read state from elsewhere: the root node's generator, the
            // WizardMainPanel reference, the bag's activity log usage, and this node's
            // ActivityLogValue.
            switch (propertyName)
            {
                // LayoutObject and ResponsiveLayoutObject are mutually exclusive, since one tests
                // for inequality with React and the other for equality. With the generator set to
                // React only ResponsiveLayoutObject appears, and with Tradition only LayoutObject
                // appears. The generator is read from DesignerPart.RootNode, not from this
                // instance.
                case "LayoutObject":
                    return ((DesignerPart.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.React);
                case "ResponsiveLayoutObject":
                    return ((DesignerPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.React);
                // WizardMainPanel is shown only when a wizard main panel is actually referenced.
                case "WizardMainPanel":
                    return WizardMainPanel != null;
                // ActivityLogValue itself appears only when the helper reports that the supplied
                // bag uses activity logging.
                case "ActivityLogValue":
                    return Utils.ActivityLogSettings.UsesActivityLog(propertyBag);
                // The two item properties share one case and become hidden once the log value is
                // DoesNotUse. Any other ActivityLogValue keeps them visible.
                case "ActivityLogDefaultItems":
                case "ActivityLogItems":
                    return ActivityLogValue != Utils.ActivityLogValue.DoesNotUse;
            }
            // Uses the same exception type and message layout as GetDefaultValue, with its own
            // resource text for unsupported visibility queries.
            throw new WebPanelDesignerException(string.Format(WebPanel_Resources.VisiblePropertyNotSupported, propertyName, this.InternalName));
        }
        #endregion
    }
}
