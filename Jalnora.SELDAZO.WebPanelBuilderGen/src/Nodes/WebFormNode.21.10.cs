/*
 * Describes a web form design node almost entirely through class-level metadata: the attributes
 * name the controls, methods and variables the node declares. Each one pairs a logical name with
 * type or visibility enums and a second string, which is a plain identifier, a single-quoted
 * literal or a dotted member reference. The class joins a designer root base with many generator
 * and form interfaces. Its only member body is an explicit commands property whose iterator yields
 * nothing, so anything reading the node's commands through that interface gets an empty sequence.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef passes, in order, a logical name, ControlType_Enum.Private,
    // ControlVisibilityType_Enum.System, a second name and true. Most pairs repeat the same name,
    // but some differ, such as PopOverSection with PopOver_Section. Further down, some MethodDef
    // strings are wrapped in single quotes ('U_RefreshPage'), while dotted ones such as
    // PopOver_UC.ActivateComponent are left bare. Three VariableDef names also embed an
    // {InternalName} token. Copy the matching form when adding entries. Reflection does not
    // promise attribute order, so NodeDefinition's position among these carries no meaning.
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "I_ButtonConfirmNo", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "ContextHelpUserControl", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "Section_CondConf_Dialog", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "PopOver_Section", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "TableConditionalConfirm", true)]

    [MethodDef("RefreshPage", MethodType_Enum.Public, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.System, "'ConfirmNo'", true)]
    [MethodDef("OpenPage", MethodType_Enum.Public, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Public, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.System, "'ConfirmYes'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Implemented, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Implemented, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.System, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "PopOver_UC", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Private, ControlVisibilityType_Enum.System, "PopOver_WC", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]


    [MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Implemented, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Implemented, "Refresh", false)]

    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.System, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]

    //PopOver Helper
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl", true)]

    //ActivityLog Helper
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
        IVariablesGenerator,
        IMethodsGenerator,
        IWebFormGenerator,
        IRulesGenerator,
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
    
        // This is an explicit interface implementation, so the property is reachable only through
        // an ICommandsSource reference and not as a member of WebFormNode itself. Code holding the
        // node by its class type must convert it to the interface to read the commands.
        IEnumerable<IBaseDesignerNodeCommand> ICommandsSource.Commands
        {
            // The getter is an iterator block, so nothing runs until a caller starts enumerating.
            // Each read of the property hands back a new enumerable.
            get
            {
                // A yield break with no earlier yield return ends the iterator at once, so
                // enumeration produces zero commands. The property never returns null, which lets
                // callers loop over it without a null check. To offer a command, add yield return
                // statements before this line.
                yield break;
            }
        }
    }
}
