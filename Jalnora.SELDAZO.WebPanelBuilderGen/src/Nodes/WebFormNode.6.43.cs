/*
 * Declares the WebForm designer root node through metadata attributes alone; the class body adds
 * no members here. Each attribute names a variable, method or control, gives it a visibility
 * (editor, generator, or both) and a name string. The node derives from BaseDesignerRootNode and
 * implements a long list of interfaces: variable, method, rule and dynamic-variable generation,
 * web form generation and selection, pop-over generation, preview, HTML form processing, commands,
 * default values and property visibility. NodeDefinition registers the node as WebForm with an
 * icon taken from the Icons resource type, hides its internal name and takes its caption from the
 * Title property.
 */
using System.ComponentModel;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Packages;
using System.Drawing.Design;
using Artech.Genexus.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework.Packages;
using Artech.UdmModels.KBase.Standards;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeDescriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Framework;
using Artech.Genexus.Common.Descriptors;
using LanviRa.Utils;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, MethodDef and ControlDef pairs a key with a name string, and the two can
    // differ. For example, ContextualHelpControlsList maps to ControlsList, SelectedByDefault to
    // GridColumnSelectedByDefault, and ButtonConfirmNo to I_ButtonConfirmNo. These three filter
    // variables are the only entries whose names contain an {InternalName} placeholder. Subroutine
    // names are written in single quotes, as in 'U_OpenPage'. Events use a bare name such as
    // Start, a quoted name such as 'ConfirmNo', or a dotted name such as PopOver_UC.ClearComponent
    // or GlobalEvents.SELDAZO_WizardConfirm. ActivityLogProperty and ActivityLogProperties give
    // only a key.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Editor, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Editor, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Editor, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditorandGenerator, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.EditorandGenerator, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editor, "'U_OpenPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editor, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editor, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Editor, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Generator, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Generator, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Generator, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.EditorandGenerator, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.EditorandGenerator, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "Section_CondConf_Dialog_Inner", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Editor, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Editor, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Editor, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Generator, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Generator, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Editor, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Editor, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Editor, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Editor, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Generator, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Editor, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Editor, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Generator, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Generator, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Generator, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Editor, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Generator, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Editor, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Generator, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Editor, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Editor, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Editor, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Editor, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Editor, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Editor, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Editor, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EditorandGenerator, "TableConditionalConfirm", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Editor, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Editor, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Editor, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Editor, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Editor, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Editor, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Editor, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Editor, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Editor, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Editor, "PopOverControls", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
    }
}
