/*
 * Builds the GeneXus source text of the web panel's Refresh event by appending generated
 * statements to one StringBuilder. Every step is a helper that writes into the same builder, so
 * the order of calls is the order of the emitted code. The root node decides between two layouts.
 * On the main form, the body sits inside object security code and runs StartPage, one-time
 * initialization, per-grid updates with refresh conditions limited to GET requests, and then
 * RefreshPage. Otherwise each grid refreshes itself, shared updates follow, and RefreshPage
 * closes. Both layouts begin with layout event code and end with dynamic layout code.
 */
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Helpers;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Helpers;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Udm.Extensions;
using Artech.GXplorer.Common.EventArgs;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Validations;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services.Mru;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.KB.Properties;
using Artech.Architecture.Common.Objects.Properties.Syntax;
using Artech.Architecture.Common.Validations;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Controls;
using Artech.Architecture.Common.Objects.Properties.TypeConverters;
using Artech.Architecture.UI.Framework.UserControls;
using Jalnora.SELDAZO.Common.Location;
using LanviRa.Resources.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Resources = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys that GetMethodName receives below, StartPage and RefreshPage, are declared in this
    // attribute list as private subroutines named 'U_StartPage' and 'U_RefreshPage'. The same list
    // also declares the HttpRequest variable that the emitted GET check reads.
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Resources), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
    [ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        /// <summary>
        /// Generates the Refresh event for the webpanel, based on all the grids in the webpanel
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            // The builder is created once and passed to every helper. Each helper appends at the
            // current end, so no helper sees or changes text written after its own call.
            StringBuilder sb;
            // The as cast gives null when the root is not a WebFormNode. IsMainForm's answer alone
            // picks which of the two branches below is generated.
            bool isMainForm = IsMainForm(Instance.Root as WebFormNode);

            sb = new StringBuilder();
            // Code that layout nodes contribute to the Refresh event is written first, ahead of
            // anything either branch emits.
            AppendEventCodeFromLayout(sb, "Refresh");

            if (isMainForm)
            {
                // Everything appended from here until AppendEndObjectSecurityCode at the end of
                // this branch lies between the two security fragments. Any step moved out of that
                // range would be emitted outside the security wrapper.
                AppendStartObjectSecurityCode(sb);

                // The wizard SDT load is emitted only when a wizard main node exists. When it is
                // emitted, it comes before the StartPage call in the generated event.
                if (GetWizardMainNode() != null)
                {
                    AppendWizardSDTLoad(sb);
                }
                // The leading line break starts the call on a new line whatever the previous
                // helper left at the end of the builder. With the declared name this yields a line
                // such as Do 'U_StartPage'.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));

                // Conditional confirm, grid, multiple selection, attribute, variable and
                // stand-alone action initialization are each emitted once, before the per-grid
                // loop, so that code precedes every grid's update code.
                InitializeConditionalConfirm(sb);
                CodeGridsInitialization(sb);
                AppendMultipleSelectionInitializationCode(sb);
                CodeAttributesInitialization(sb);
                CodeVariablesInitialization(sb);
                CodeInitializeStandAloneActionsRefresh(sb);

                // For each grid, the multiple selection variables, the run-time selection and the
                // SDT routines are updated in that fixed order, and then a blank line separates
                // one grid's block from the next.
                foreach (BaseGridNode node in SelectGrids())
                {
                    StringBuilder rulesToAdd;
                    CodeUpdateMultipleSelectionVariables(sb, node);
                    CodeUpdateRunTimeSelection(sb, node);
                    CodeUpdateSDTRoutines(sb, node);
                    sb.AppendLine();

                    // Refresh conditions are only generated for grids that report having them.
                    // Grids without them get just the three update routines.
                    if (node.HasRefreshConditions())
                    {
                        //only apply filter when we are in the http get scope, because:
                        //- in the case of a PopOver control, we could be getting the info
                        //- in the case of a confirmation, we also don't need it
                        rulesToAdd = new StringBuilder();
                        // The conditions go into a separate builder first, so the code can find
                        // out whether anything was produced before it writes the surrounding If.
                        node.CodeRefreshConditions(rulesToAdd);
                        // When CodeRefreshConditions appends nothing, no empty If/EndIf pair is
                        // emitted. When it appends text, the whole text is placed inside one
                        // GET-method block.
                        if (rulesToAdd.ToString() != string.Empty)
                        {
                            sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sb.Append(rulesToAdd.ToString());
                            sb.AppendLine("EndIf");
                        }
                    }
                }
                // These steps run once after all grids. Combo action initialization comes first,
                // then the security checks, then the attribute SDT routines, and the RefreshPage
                // call comes last.
                CodeInitializeComboActions(sb);
                CodeCheckAllSecurity(sb);
                CodeUpdateAttributesSDTRoutines(sb);
                sb.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
                // The trailing line break makes the closing security fragment start on its own
                // line after the RefreshPage call.
                sb.AppendLine();
                AppendEndObjectSecurityCode(sb);
            }
            else
            {
                // This branch has no security wrapper, no StartPage call, no initialization steps
                // and no GET-guarded conditions. Each grid instead writes its own refresh code,
                // followed by its paging controls and the same three update routines as the main
                // branch.
                foreach (BaseGridNode node in SelectGrids())
                {
                    node.CodeRefreshGrid(sb);
                    CodeUpdatePagingControls(sb, node);
                    CodeUpdateMultipleSelectionVariables(sb, node);
                    CodeUpdateRunTimeSelection(sb, node);
                    CodeUpdateSDTRoutines(sb, node);
                }
                // Conditional confirm variables are updated here, whereas the main branch
                // initializes them. Attribute SDT routines are then emitted before the security
                // checks, which is the reverse of the main branch's order.
                CodeUpdateConditionalConfirmVariables(sb);
                CodeInitializeComboActions(sb);
                CodeUpdateAttributesSDTRoutines(sb);
                CodeCheckAllSecurity(sb);
                // Unlike the main branch, no line break follows this call, so the dynamic layout
                // code appended next starts directly after it.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
            }
            // Dynamic layout code for the Refresh event is appended in both branches, after the
            // RefreshPage call and, on the main form, after the closing security code.
            AppendDynamicLayoutStandardCode(sb, "Refresh");
            // The result is the complete event text in emission order.
            return sb.ToString();
        }
    }
}
