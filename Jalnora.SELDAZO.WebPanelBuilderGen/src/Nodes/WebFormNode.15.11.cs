/*
 * Declares the root designer node for a web form, made of a base node type, a list of implemented
 * generator and designer interfaces, and a stack of attributes. The attributes list the controls,
 * methods and variables the node generates, plus one NodeDefinition that sets the node's caption
 * property, its icon resource and whether the internal name is shown. The class body is empty, so
 * this declaration adds only the base type, the interfaces and that metadata. Each Def attribute
 * pairs a logical key with a generated name, and the boolean at the end of most of them is passed
 * through as given.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Xml.XPath;

    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Common.Helpers.Structure;
    using Artech.Common.Properties;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.Helpers.PopOver;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Manager;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Utils;
    using Artech.Common.Framework.Commands;
    using Artech.Common.Framework;
    using LanviRa.Resources;
    using Artech.Genexus.Common.Helpers;
    using Artech.Common.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Artech.Architecture.Common.Errors;
    using Jalnora.SELDAZO.Common;

    // The first argument of each Def attribute is the key that generator code looks names up by.
    // GetWebForm passes "TableConditionalConfirm" to GetControlName, "ConfirmYes" and "ConfirmNo"
    // to GetMethodName, and "ConfirmationSubId", "ConfirmMessage" and "ContextualHelpControlsList"
    // to GetProperty, so renaming a key breaks those lookups. Some keys differ from their
    // generated names, such as ContextualHelpControlsList giving "ControlsList" and
    // SelectedByDefault giving "GridColumnSelectedByDefault". Three variable names carry the
    // {InternalName} token. The last two VariableDef attributes pass only a key.
    [ControlDef("ButtonConfirmYes", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "TableConditionalConfirm", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Editable, "'U_WizardConfirm'", true)]
    [ControlDef("PopOverUserControlName", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]   
    [ControlDef("PopOverWebComponent", ObjectDesigner.Generator.ControlType_Enum.UserForm, ObjectDesigner.Generator.ControlVisibilityType_Enum.True, "PopOver_WC", true)]
    [VariableDef("Message", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "Message", false)]
    [VariableDef("TrnContext", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "TrnContext", false)]
    [VariableDef("Window", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "InCollection", true)]
    [VariableDef("TrnContextAtt", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "GridStateKey", true)]
    [VariableDef("GridState", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "GridState", true)]
    [VariableDef("ActivityListItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "ActivityListItem", true)]
    [VariableDef("ActivityList", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", ObjectDesigner.Generator.VariableVisibilityType_Enum.True, "ControlsList", true)]   
    [VariableDef("ContextualHelpControlsListItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ControlsListItem", true)]
    [VariableDef("WizardData", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "WizardData", true)]
    [VariableDef("ColumnTitle", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "AttributeName", true)]
    [VariableDef("GridColumns", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "GridColumns", true)]
    [VariableDef("CurrentColumn", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "CurrentColumn", true)]
    [VariableDef("GridColumn", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "GridColumn", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [VariableDef("MultipleFilterItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "FoundColumn", true)]
    [VariableDef("StepCompleted", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", ObjectDesigner.Generator.VariableVisibilityType_Enum.False, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode
        , IVariablesGenerator        
        , IMethodsGenerator
        , IWebFormGenerator
        , IRulesGenerator
        , IGetCommands
        , INodeGetDefaultValue
        , IAbstractWebFormGenerator
        , ISelectWebFormGenerator
        , INodeIsVisibleProperty
        ,ILanviRaPreview
        , Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor
        , IDynamicVariablesGenerator
        , IPopOverGenerator
        , IForm
    {
    }

}
