/*
 * Defines the designer root node for a web form in a GeneXus-based object designer. Its class
 * attributes register the node kind and declare the controls, methods and variables the generated
 * form carries, each under a logical name paired with a generated name and a visibility. The class
 * derives from BaseDesignerRootNode and implements a set of generator, command, default-value,
 * property-visibility, preview, form-processing and pop-over interfaces, so the designer can ask
 * this one node for variables, methods, rules, form content and pop-over output. A nested resolver
 * type is declared alongside it for use through the resolver interfaces.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Refactoring;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaceless;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interfaceless.Methods;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Refactoring;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node is registered under the key WebForm, takes its icon from the WebPanel entry with
    // typeof(Icons), sets InternalNameVisible to false, and builds its caption from the Title
    // property. The attributes that follow each pair a logical name with a generated name, and the
    // two do not always match: ContextualHelpControlsList generates ControlsList. Every ControlDef
    // here is single-instance and private. Quoted method names such as 'U_StartPage' are GeneXus
    // user events, while PopOver_UC.ClearComponent calls a control's method. Three variable names
    // embed an {InternalName} token. ActivityLogProperty and ActivityLogProperties give only a
    // name.
    [NodeDefinition(
            "WebForm",
            false,
            "LanviRa.Resources.Icons, WebPanel",
            typeof(Icons),
            InternalNameVisible = false,
            CaptionProperties = "Title")]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.HIDDEN, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.RUN_IN_CLIENT, MethodVisibilityType_Enum.PUBLIC_METHOD, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.RUN_IN_CLIENT, MethodVisibilityType_Enum.PUBLIC_METHOD, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.RUN_IN_CLIENT, MethodVisibilityType_Enum.PUBLIC_METHOD, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.HIDDEN,"Start", false)]
    [MethodDef("Refresh", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.HIDDEN,"Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.RUN_IN_CLIENT, MethodVisibilityType_Enum.PUBLIC_METHOD, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.HIDDEN,"PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.PUBLIC,"GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.SIMPLE, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.SINGLE_INSTANCE, ControlVisibilityType_Enum.PRIVATE, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.HIDDEN, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.HIDDEN, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.HIDDEN, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.HIDDEN, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.HIDDEN, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.HIDDEN, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.HIDDEN, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.HIDDEN, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.HIDDEN, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.HIDDEN, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.HIDDEN, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.HIDDEN, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.HIDDEN, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.HIDDEN, "AttributeName", true), VariableDef("GridColumns", VariableVisibilityType_Enum.HIDDEN, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.HIDDEN, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.HIDDEN, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.HIDDEN, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.HIDDEN, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.HIDDEN, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.HIDDEN, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.HIDDEN, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.HIDDEN, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.HIDDEN, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.HIDDEN, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.HIDDEN, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.HIDDEN, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.HIDDEN, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.HIDDEN, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.HIDDEN, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, PopOver.IPopOverGenerator
    {
        // Public nested type that implements IValuesResolver and IResolver, so it can be passed
        // wherever either interface is expected. Outside the class it is named
        // WebFormNode.ActivityLogDefaultItemsResolver.
        public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
        {
        }
    }
}
