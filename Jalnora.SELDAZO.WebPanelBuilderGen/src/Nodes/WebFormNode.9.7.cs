/*
 * Generates the text of a web form's Start event and of action-group visibility refresh calls,
 * built line by line in a StringBuilder. The class-level attributes declare the controls, methods
 * and variables, keyed by the logical names that GetControlName, GetMethodName and GetVariableName
 * are called with here, such as "ModalWindow", "OpenPage" and "HttpRequest". GenerateStartEvent
 * first writes the layout's own Start code. It then chooses one of two generation paths, depending
 * on whether the root node uses a page start event. It ends with the dynamic layout's standard
 * Start code. AppendActionGroupVisibilityUpdates writes one "Do" call per qualifying action group.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Repository;
using Artech.Common.UI.Controls;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.BPaaS;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataStructure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PanelBuilder;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.StandaloneActions;
using Jalnora.SELDAZO.Common.Helpers.Toolbar;
using Jalnora.SELDAZO.Common.Helpers.UserMessages;
using Jalnora.SELDAZO.Common.k2bcontrols.Grid.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.k2bcontrols.Grid.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.UI.Framework.Forms;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Action = System.Action;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a logical key with a generated name and a kind (container control,
    // event, user method or variable). Some variable names contain an {InternalName} placeholder
    // rather than a fixed name. Removing or renaming a key here affects every Get...Name lookup in
    // this class that uses it.
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "PopOver_WC", true)]
    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "K2BT_ConfirmDialog", true)]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "PopOver_UC", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "PopOver_Section", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "ContextHelpUserControl", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ModalWindow", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "K2BT_ModalWindow", true)]
    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.Container, ControlVisibilityType_Enum.Manual, "K2BT_ModalWindowComponent", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.KB, "'U_RefreshPage'", false)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.KB, "'U_WizardConfirm'", true)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.KB, "'U_StartPage'", false)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.User, MethodVisibilityType_Enum.User, "'ConfirmYes'", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "K2BT_ModalWindow.OnClose", true)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.User, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.User, MethodVisibilityType_Enum.User, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.User, MethodVisibilityType_Enum.User, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "PopOver_UC.ClearComponent", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.KB, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.KB, "ColumnTitle", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.KB, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.KB, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.KB, "GridConfiguration", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.KB, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.KB, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.KB, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.KB, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.KB, "ModalEventProgramName", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.KB, "ModalWindowOrigin", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.KB, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.KB, "Message", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Manual, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.KB, "LineSeparatorControlsListItem", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.KB, "HttpRequest", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.KB, "GridStateFilterValue", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Manual, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.KB, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.KB, "ConfirmationRequired", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Manual, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Manual, "ActivityListItem", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.KB, "GridStateKey", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.KB, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Manual, "GridState", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.KB, "GridColumn", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.KB, "WizardMainSDT", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.KB, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.KB, "WizardItemInCollection", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.KB, "WizardData", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Manual, "InCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.KB, "WizardStepCompleted", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Manual, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.KB, "ControlsListItem", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.KB, "SavedGridView", true)]
    [VariableDef("Guid")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Manual, "MultiRowCurrentIndex", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.KB, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.KB, "ServerNowVariable", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.KB, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.KB, "TrnContextAtt", false)]
    [VariableDef("OutFile")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("Session")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.KB, "FoundColumn", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.KB, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.KB, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.KB, "PopOverControlsItem", true)]
    [MethodDef("Refresh", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.User, MethodVisibilityType_Enum.Fixed, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.KB, "'U_OpenPage'", false)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Writes lines of the form "Do <name>", where name comes from each group's
        // GetMethodName("UpdateVisibility"). Groups are found with the relative path
        // ".//ActionGroup", so they can sit at any depth below this node. Example: two groups on
        // the form plus one inside a grid give exactly two lines.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
        {
            // Only the K2B_WEB generator gets these calls. For any other generator the builder is
            // left unchanged.
            if (WebFormGenerator == WebFormGenerators_Enum.K2B_WEB)
            {
                // Groups inside a BaseGridNode are skipped, so grid-level action groups get no
                // form-level visibility update from this method.
                foreach (ActionGroupNode actionGroupNode in Enumerable.Where(base.SelectElements<ActionGroupNode>(".//ActionGroup"), (ActionGroupNode g) => !g.IsInsideParentType<BaseGridNode>()))
                {
                    sbRefresh.AppendLine("Do " + actionGroupNode.GetMethodName("UpdateVisibility"));
                }
            }
        }
        // Bound to the "Start" method definition through the implementer attribute. Returns the
        // whole event body as one string, with lines joined by the builder's AppendLine.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The choice is made on the root of Instance, not on this node. The same flag
            // therefore drives every Start event generated for that instance.
            bool usesPageStart = UsesPageStartEvent(Instance.Root as WebFormNode);
            StringBuilder sb = new StringBuilder();
            // The layout's Start code is written before anything generated below, in both paths.
            AppendEventCodeFromLayout(sb, "Start");
            // In the page-start path, everything written between the start and end object security
            // appends lands between whatever those two calls emit. Moving a call across either of
            // them changes which part of the generated code it belongs to.
            if (usesPageStart)
            {
                AppendStartObjectSecurityCode(sb);
                // Object reference code is added only when IsObjectReferenceRequired approves.
                // That check uses the KB object plus the ObjectReference and WebPanelReference
                // property values.
                if (IsObjectReferenceRequired(Instance.KBObject, ObjectReferenceProperty.GetValue(Instance.Properties), WebPanelReferenceProperty.GetValue(Instance.Properties)))
                {
                    AppendObjectReferenceCode(sb, Instance.KBObject);
                }
                AppendInitializeGridRowsPerPageCode(sb);
                // Wizard main and step start code are always written here. The wizard SDT load
                // that follows is written only when this node is inside a wizard, and it comes
                // after both.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }
                // The OpenPage call comes after the security, reference, rows-per-page and wizard
                // setup. It comes before the grid, standalone action and user message
                // initialization.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));
                AppendStartEventGridInitializationCode(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                AppendUserMessagesInitializationCode(sb);
                // When a conditional confirm exists, its dialog control, resolved from the
                // "ConditionalConfirmDialog" key, is written as initially not visible.
                if (HasConditionalConfirm())
                {
                    sb.AppendLine(GetControlName("ConditionalConfirmDialog") + ".Visible=False");
                }
                AppendLineSeparatorUserControlStartCode(sb);
                AppendAttributesSectionsInitializationCode(sb);
                // Pop-over control code is emitted only when the form actually has pop-over
                // controls.
                if (HasPopOverControls())
                {
                    AppendPopOverControlsCode(sb);
                }
                // Activity log code is written last inside the security block. It is built from
                // the node's ActivityLog class, value, default items and items, together with the
                // activity log object name.
                AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityLogObjectName(), sb);
                AppendEndObjectSecurityCode(sb);
                // Grid settings and the modal window setup are written after the end security
                // code, so they fall outside that block.
                AppendGridSettingsInitializationCode(sb);
                // The modal window start code is written only if some K2B control uses an add
                // item. It receives the resolved names of the "ModalWindow" and
                // "ModalWebComponent" controls.
                if (ContainsK2BControlWithAddItem())
                {
                    AppendModalWindowStartCode(sb, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                }
            }
            else
            {
                // In this path, the initialization steps through the standalone action code are
                // written unconditionally, before the request-method test.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                CodeAttributesInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeVariablesInitialization(sb);
                AppendStandaloneActionStartEventInitializationCode(sb);
                // Opens a block that the generated code runs only for GET requests, using the
                // variable name resolved for the "HttpRequest" key. Security, OpenPage, each
                // grid's start code and the activity log all sit inside it. The EndIf below must
                // stay paired with this line.
                sb.AppendLine("If &" + GetVariableName("HttpRequest") + ".Method = K2BHttpMethod.Get");
                AppendStartObjectSecurityCode(sb);
                sb.AppendLine("Do " + GetMethodName("OpenPage"));
                // Each grid returned by SelectGrids appends its own start code, in the order
                // SelectGrids yields them.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    grid.AppendStartCode(sb);
                }
                AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetActivityLogObjectName(), sb);
                AppendEndObjectSecurityCode(sb);
                sb.AppendLine("EndIf");
                // The StartPage call is written after EndIf, so in the generated code it runs for
                // every request method, not only GET.
                sb.AppendLine("Do " + GetMethodName("StartPage"));
            }
            // The dynamic layout's standard Start code is appended last in both paths, after the
            // branch-specific code.
            AppendDynamicLayoutStandardCode(sb, "Start");
            return sb.ToString();
        }
    }
}
