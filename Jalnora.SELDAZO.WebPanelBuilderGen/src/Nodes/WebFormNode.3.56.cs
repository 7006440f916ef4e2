/*
 * Declares the WebForm designer root node, a partial class whose body is empty here and whose
 * attributes list the generated controls, events, subroutines and variables the node contributes
 * to the web panel. Each declaration is keyed by its first argument, an id that other code in the
 * class uses to look it up, as GenerateConfirmYesEvent does with TableConditionalConfirm and
 * ConfirmationSubId. The implemented interfaces name the generator roles the node takes on, among
 * them variables, methods, rules and web form generation.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.ComponentModel.Design.Serialization;
    using Artech.Architecture.Common.Collections;
    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Diagnostics;
    using Artech.Architecture.Common.Entities;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.Language.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Builder.Base;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Properties;
    using Parser;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
    using Jalnora.SELDAZO.Common.Services;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Rules.Insert;
    // NodeDefinition registers the node as WebForm with a resource icon and takes its caption from
    // the Title property. In ControlDef, MethodDef and VariableDef the id and the later name
    // string are not always equal: ContextualHelpControlsList carries ControlsList, StepCompleted
    // carries WizardStepCompleted, and three variable names embed an {InternalName} token. Code
    // finds these entries by id string, so renaming an id breaks lookups such as
    // GetControlNameFromId("TableConditionalConfirm"). The ConfirmYes MethodDef is the one
    // GenerateConfirmYesEvent targets through its BaseDesignerNodeMethodImplementer attribute.
    [NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false,
        CaptionProperties = "Title")]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "ContextHelpUserControl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generated, ControlVisibilityType_Enum.Always,
       "LineSeparatorUserControl", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Protected,
      "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Protected,
        "'ConfirmNo'", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden,
        "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden,
        "'U_RefreshPage'", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Implemented, MethodVisibilityType_Enum.Protected,
        "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden,
        "'U_WizardConfirm'", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Wired, "MultiRowCurrentIndex", isAutomaticPrefix: true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Wired, "InCollection", isAutomaticPrefix: true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Wired, "GridState", isAutomaticPrefix: true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Wired, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Wired, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Wired, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Wired, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Wired, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", isAutomaticPrefix: true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", isAutomaticPrefix: true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Implemented, MethodVisibilityType_Enum.NonProfile, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Implemented, MethodVisibilityType_Enum.NonProfile, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", isAutomaticPrefix: true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", isAutomaticPrefix: true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]      
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
        IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {

    }
}
