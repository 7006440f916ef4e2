/*
 * Declares the WebForm designer node and, through attributes alone, the controls, events,
 * user-defined methods and variables that belong to it. WebFormNode is a root designer node that
 * takes on the generator contracts for variables, methods, rules, web forms and dynamic variables,
 * along with commands, default values, property visibility, preview and HTML form processing. Its
 * body declares no members of its own here, so everything in this file is declarative metadata
 * read from the attributes. The NodeDefinition attribute keeps the internal name hidden and takes
 * the node caption from the Title property.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Treeing;
using Jalnora.Udm.Framework.Finding;
using Jalnora.Udm.Framework.References;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Util.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.BackgroundTransactionNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Connector = Jalnora.Genexus.Common.Connector;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.Common.K2BSDTs;
using Jalnora.SELDAZO.ObjectDesigner.EditorResult;
using LanviRa.Utils;
using Jalnora.Udm.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and MethodDef gives a node-side name, a kind, a visibility and a separate
    // target-name string, and these names differ in places (ButtonConfirmYes maps to
    // I_ButtonConfirmYes, ContextualHelpControlsList to ControlsList), so renaming one does not
    // rename the other. Event strings take two forms: quoted names such as 'ConfirmNo' and
    // 'U_StartPage', bare names such as Start and Refresh, and one,
    // GlobalEvents.SELDAZO_WizardConfirm, that names a global event. A few variable strings carry
    // a literal {InternalName} token. Separate bracketed groups are the same to the language as
    // one list, so a new definition may go in any group.
    [  ControlDef("Section_CondConf_Dialog", ControlType_Enum.HtmlDiv, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true),
        ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HtmlDiv, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true),
        ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.UserDefined, "I_ButtonConfirmYes", true),
        ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.UserDefined, "I_ButtonConfirmNo", true),
        ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true),
        ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true),
        ControlDef("ContextHelpUserControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true),
        MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true),
        MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true),
        MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false),
        MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false),
        ControlDef("TableConditionalConfirm", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true),
        ControlDef("LineSeparatorUserControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true),
        MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true),
        MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true)
     ]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false),
     VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false),
     VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserDefined, "MultiRowCurrentIndex", true),
     VariableDef("InCollection", VariableVisibilityType_Enum.UserDefined, "InCollection", true),
     VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.UserDefined, "GridState", true),  
     VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false),
     VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.UserDefined, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UserDefined, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.UserDefined, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UserDefined, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UserDefined, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Refresh", false),
     MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    public class WebFormNode : BaseDesignerRootNode, 
        IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        
    }
}
