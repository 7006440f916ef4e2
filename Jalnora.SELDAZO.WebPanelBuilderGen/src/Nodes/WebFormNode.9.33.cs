/*
 * Defines WebFormNode, the designer root node registered under the "WebForm" node definition with
 * Title as its caption property, and describes through class-level attributes the variables,
 * methods and controls its web form declares. Each VariableDef, MethodDef and ControlDef maps a
 * key to a generated name, with type or visibility settings and a trailing boolean flag. That flag
 * is false only for the Window, Message, TrnContext, TrnContextAtt and HttpRequest variables and
 * the Start, StartPage, OpenPage, Refresh and RefreshPage methods, and true for every other entry.
 * The class declares no members of its own; it adds only these attributes, the node definition and
 * its list of generator interfaces on top of BaseDesignerRootNode.
 */
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Framework.Modules.Activator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Themes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using LanviRa.GxHelpers;
using LanviRa.HtmlDesigner.Core.Commands;
using LanviRa.HtmlDesigner.Core.Helpers.Schema;
using LanviRa.HtmlDesigner.Core.Helpers.Theme;
using LanviRa.HtmlDesigner.Core.LayoutNodes;
using LanviRa.HtmlDesigner.Core.Services;
using LanviRa.HtmlDesigner.Core.Services.CustomServices;
using LanviRa.HtmlDesigner.Core.Services.CustomServices.Authentication;
using LanviRa.HtmlDesigner.Core.Services.DynamicProperties;
using LanviRa.HtmlDesigner.Core.Services.MenuGeneration;
using LanviRa.Resources;
using LanviRa.Utils;
using Genexus = Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.DataProviderManager;
using Jalnora.SELDAZO.Common.Helpers.DataStoreProfiler;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Categories;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Capabilities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Purposes;
using LanviRa.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Variables def

    // The key and the generated name often match but not always: ContextualHelpControlsList
    // becomes "ControlsList", SelectedByDefault becomes "GridColumnSelectedByDefault",
    // StepCompleted becomes "WizardStepCompleted" and PopOverControlsSDT becomes
    // "PopOverControls", so renaming either side needs both checked. Three names contain the
    // {InternalName} token, so they differ from the other names, which are all fixed text.
    // ActivityLogProperty and ActivityLogProperties use the one-argument form and take every other
    // setting from that constructor. Reflection does not promise to return class attributes in the
    // order written here, so code that reads these entries should not rely on their order.
    [VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]

    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]

    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]

    #endregion

    #region Methods def

    [MethodDef("Start", MethodType_Enum.Internal, MethodVisibilityType_Enum.IDExposed, "Start", false)]
    [MethodDef("StartPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]

    [MethodDef("OpenPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]

    [MethodDef("Refresh", MethodType_Enum.Internal, MethodVisibilityType_Enum.IDExposed, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.External, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]

    [MethodDef("PopOverActivateComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.IDExposed, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Internal, MethodVisibilityType_Enum.IDExposed, "PopOver_UC.ClearComponent", true)]

    [MethodDef("ConfirmNo", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Internal, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]

    #endregion

    #region Controls def

    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "ContextHelpUserControl", true)]

    [ControlDef("LineSeparatorUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "LineSeparatorUserControl", true)]

    [ControlDef("ButtonConfirmYes", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmNo", true)]

    [ControlDef("TableConditionalConfirm", default(ControlType_Enum), default(ControlVisibilityType_Enum), "TableConditionalConfirm", true)]

    [ControlDef("PopOverSection", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_UC", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog", true)]

    #endregion
	
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, IHTMLFormProcessor, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,  IDynamicVariablesGenerator, IPopOverGenerator
    {
    }
}
