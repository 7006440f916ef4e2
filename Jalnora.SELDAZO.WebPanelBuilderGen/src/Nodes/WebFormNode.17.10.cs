/*
 * Declares the WebForm designer root node, a type that derives from BaseDesignerRootNode and takes
 * on a long list of generator, command, preview and form interfaces. Everything the declaration
 * itself states lives in its attributes. NodeDefinition names the node "WebForm", sets its icon
 * from the LanviRa.Resources.Icons type, hides the internal name and takes the caption from the
 * Title property. The VariableDef, ControlDef and MethodDef attributes then list, by key, the
 * variables, controls and events or procedures tied to the node. Each entry also carries a
 * visibility, an emitted name and a boolean flag.
 */
using System.Windows.Forms;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.CrossReferences;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlSpecificUI.GridSection;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In most entries the key and the emitted name match, but some do not, so renaming one of them
    // is not a plain rename. For example, SelectedByDefault maps to GridColumnSelectedByDefault,
    // and the two ContextualHelp variables map to ControlsList and ControlsListItem.
    // MultipleFilterItem and the two SELDAZOFilterValuesSDT entries add an {InternalName} token to
    // their emitted names, unlike the fixed names elsewhere. ActivityLogProperties and
    // ActivityLogProperty give only a key. The PopOverActivateComponent and PopOverClearComponent
    // events point at PopOver_UC, which is the emitted name of the PopOverUserControlName control,
    // so changing that control's name means changing both events too. Procedure names are written
    // inside single quotes, as in 'U_RefreshPage'.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
    public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
                                IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
