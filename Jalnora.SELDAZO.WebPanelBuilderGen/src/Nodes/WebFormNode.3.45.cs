/*
 * Declares the designer's web-form root node, and this declaration expresses everything through
 * attributes rather than members. A NodeDefinition names the node and sets its icon and caption.
 * The VariableDef, MethodDef and ControlDef lists give each variable, method and control a key, a
 * visibility kind and the name it is emitted under. The lists refer to one another: the
 * PopOver_UC.ClearComponent and PopOver_UC.ActivateComponent events target the control declared as
 * PopOver_UC under the PopOverUserControlName key. Likewise, the 'ConfirmYes' and 'ConfirmNo'
 * events sit beside the I_ButtonConfirmYes and I_ButtonConfirmNo buttons, so renaming one side
 * needs the matching change on the other. The class derives from BaseDesignerRootNode and commits
 * to every interface in its list, so adding or removing one changes which members the class must
 * supply.
 */
using Artech.Common.Helpers.Structure;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Composition;

using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Attributes;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Diagnostics;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner.Commands;

using LanviRa.Resources;

using Artech.Common.Properties;

using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Storages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node is keyed "WebForm" and hides its internal name. Its icon is given as
    // "LanviRa.Resources.Icons, WebPanel" together with the Icons type, and its caption comes from
    // the Title property. Keys below need not match the names they produce: SelectedByDefault
    // yields GridColumnSelectedByDefault, StepCompleted yields WizardStepCompleted,
    // ContextualHelpControlsList yields ControlsList and PopOverControlsSDT yields
    // PopOverControls. Searching for one form will therefore not find the other. Three names carry
    // an {InternalName} token, for example SELDAZOFilterValuesSDT_{InternalName}.
    // ActivityLogProperties and ActivityLogProperty pass only a key. User methods are named in
    // quotes with a U_ prefix, while Start and Refresh are bare event names.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Design, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType.Design, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [VariableDef("GridState", VariableVisibilityType.Design, "GridState", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.Design, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType.Private, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection", true)]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData", true)]
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage", true)]
    [VariableDef("StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.Design, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.Design, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType.Design, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType.Design, "ActivityListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType.Private, "CurrentColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem", true)]
    [VariableDef("FoundColumn", VariableVisibilityType.Private, "FoundColumn", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl", true)]

    [MethodDef("Start", MethodType.Event, MethodVisibilityType.SubCode, "Start", false)]
    [MethodDef("OpenPage", MethodType.User, MethodVisibilityType.User, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.User, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType.User, MethodVisibilityType.User, "'U_StartPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.User, "'U_WizardConfirm'", true)]
    [MethodDef("Refresh", MethodType.Event, MethodVisibilityType.SubCode, "Refresh", false)]
    [MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.Event, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.Event, "'ConfirmYes'", true)]
    [MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.SubCode, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.SubCode, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.Event, "'ConfirmNo'", true)]

    [ControlDef("ButtonConfirmYes", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "I_ButtonConfirmNo", true)]
    [ControlDef("PopOverUserControlName", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "PopOver_UC", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "Section_CondConf_Dialog", true)]
    [ControlDef("TableConditionalConfirm", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "ContextHelpUserControl", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverWebComponent", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType.ActionButton, ControlVisibilityType.ShownInPropertyEditor, "PopOver_Section", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
