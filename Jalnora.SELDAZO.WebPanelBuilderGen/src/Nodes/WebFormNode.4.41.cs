/*
 * Builds the text of the Start and Refresh event bodies for a web form node by appending generated
 * statements to one StringBuilder in a fixed order. Both generators first add event code taken
 * from the layout. They then follow one of two sequences, chosen by whether the root node of the
 * knowledge base object counts as a master page. Both end with the dynamic layout standard code
 * for the same event. The output is plain text, so the order of the Append calls is the order in
 * which the statements run in the generated event; every helper and each grid from SelectGrids
 * writes into that same builder.
 */
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.SELDAZOFlags;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Forms;
using Jalnora.SELDAZO.Common.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Queries;
using Jalnora.SELDAZO.Common.Helpers.WorkWithEngine.EntityInformation;
using Jalnora.SELDAZO.Common.Interoperability.Conventions.FormBuilding;
using Jalnora.SELDAZO.Common.SELDAZOFlags;
using Jalnora.SELDAZO.Common.TemplateDataProvider;
using Jalnora.SELDAZO.Common.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef, VariableDef and ControlDef entries declare logical names such as OpenPage,
	// StartPage, RefreshPage, HttpRequest and TableConditionalConfirm. The same names are passed
	// below to GetMethodName, GetVariableName and GetControlName, so renaming an entry here means
	// changing those calls too.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]
	// -------------------------------------------------------------------------------------------------------------------------------------------------------
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Friend, "TrnContextAtt", isSDT: false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Friend, "GridStateKey", isSDT: true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Friend, "TrnContext", isSDT: false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Friend, "Window", isSDT: false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Friend, "Message", isSDT: false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", isSDT: true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Friend, "WizardData", isSDT: true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Friend, "WizardStepCompleted", isSDT: true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Friend, "ServerNowVariable", isSDT: true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Friend, "GridStateFilterValue", isSDT: true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Friend, "ServerDateVariable", isSDT: true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Friend, "ConfirmMessage", isSDT: true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", isSDT: true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", isSDT: true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", isSDT: true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", isSDT: true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Friend, "ControlsListItem", isSDT: true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", isSDT: true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", isSDT: true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Friend, "HttpRequest", isSDT: false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", isSDT: true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Friend, "LineSeparatorControlsListItem", isSDT: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Friend, "GridColumn", isSDT: true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Friend, "SELDAZOFilterValuesSDT_{InternalName}", isSDT: true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Friend, "GridColumnSelectedByDefault", isSDT: true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Friend, "AttributeName", isSDT: true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Friend, "ColumnTitle", isSDT: true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Friend, "SELDAZOFilterValuesSDTItem_{InternalName}", isSDT: true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Friend, "MultipleFilterItem_{InternalName}", isSDT: true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Friend, "ConfirmationRequired", isSDT: true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Friend, "WizardItemIndex", isSDT: true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Friend, "WizardMainSDT", isSDT: true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Friend, "WizardItemInCollection", isSDT: true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Friend, "PopOverControls", isSDT: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Friend, "GridColumns", isSDT: true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Friend, "CurrentColumn", isSDT: true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Friend, "FoundColumn", isSDT: true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Friend, "PopOverControlsItem", isSDT: true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Friend, "PopOverSelectedUrl", isSDT: true)]
	// -------------------------------------------------------------------------------------------------------------------------------------------------------
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	// -------------------------------------------------------------------------------------------------------------------------------------------------------
    [MethodDef("Refresh", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.MethodDefinitionMirror, MethodVisibilityType_Enum.Hidden, "Start", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{	
        /// <summary>
        /// Returns the generated Start event body as a string. In the master-page sequence,
        /// OpenPage is called directly inside the security block. Otherwise, the OpenPage call and
        /// the grid variable setup are wrapped in a GET-only If block, followed by an unconditional
        /// call to StartPage.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Start")]
        public string GenerateStartEvent()
        {
            // The root is looked up from KBObject rather than taken from this node, so the choice
            // depends on the object's root node, and the cast gives null when that root is not a
            // WebFormNode.
            bool isMaster = MasterPageHelper.IsMasterPage(DesignerHelper.GetRootNode(this.KBObject) as WebFormNode);
            StringBuilder sb = new StringBuilder();

            // Layout code for the event goes first, so it runs before anything generated below.
            AppendEventCodeFromLayout(sb, "Start");

            if (isMaster)
            {
                // Opens the object security block; the matching AppendEndObjectSecurityCode call
                // at the end of this branch closes it, so every statement between them sits inside
                // it.
                AppendStartObjectSecurityCode(sb);

                AppendInitializeGridRowsPerPageCode(sb);

                // Both wizard start pieces are emitted before OpenPage is called, so wizard state
                // is set up by the time the user's open handler runs.
                AppendWizardMainStartCode(sb);
                AppendWizardStepStartCode(sb);

                // The wizard data is loaded only when this form is inside a wizard; otherwise no
                // load statement is emitted.
                if (IsInsideWizard())
                {
                    AppendWizardSDTLoad(sb);
                }

                // Emits a call to the user's OpenPage event. It comes after the security, grid
                // paging and wizard setup, and before grid and action initialization.
                sb.AppendLine("Do " + GetMethodName("OpenPage"));

                AppendStartEventGridInitializationCode(sb);

                AppendStandaloneActionStartEventInitializationCode(sb);

                sb.AppendLine();

                // When a conditional confirm exists, its table starts hidden, so the dialog does
                // not show until later code makes it visible.
                if (HasConditionalConfirm())
                {
                    sb.AppendLine(GetControlName("TableConditionalConfirm") + ".Visible=False");
                }

                AppendLineSeparatorUserControlStartCode(sb);

                AppendAttributesSectionsInitializationCode(sb);

                // Pop-over control code is added only when PopOverHelper finds a pop-over on this
                // node.
                if (PopOverHelper.HasPopOver(this))
                {
                    AppendPopOverControlsCode(sb);
                }

                // Activity log code goes just before the security block closes, so it is generated
                // inside that block.
                ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetObjectName(), sb);

                AppendEndObjectSecurityCode(sb);
            }
			else
			{
				// In the non-master sequence, confirm, grid, attribute, selection and variable
				// initialization all come before the GET check, so they run on every request.
				InitializeConditionalConfirm(sb);

				CodeGridsInitialization(sb);
				CodeAttributesInitialization(sb);

				AppendMultipleSelectionInitializationCode(sb);

				CodeVariablesInitialization(sb);

				AppendStandaloneActionStartEventInitializationCode(sb);

				// Opens a conditional that runs only on GET requests. The leading line break puts
				// the If on its own line even if the previous text did not end with one, and the
				// EndIf is appended below.
				sb.AppendLine(string.Format("\r\nIf &{0}.Method = SELDAZOHttpMethod.Get", GetVariableName("HttpRequest")));

				// The security block is nested inside the GET conditional, so on other methods no
				// security check code runs from this section.
				AppendStartObjectSecurityCode(sb);

				// The tab indents the call inside the If in the generated text.
				sb.AppendLine(string.Format("\r\n\tDo {0}", GetMethodName("OpenPage")));

				// Each grid adds its own variable initialization inside the GET block, after
				// OpenPage has run.
				foreach (BaseGridNode grid in this.SelectGrids())
				{
					grid.GenerateVariablesInitialization(sb);
				}

				ActivityLogHelper.AppendActivityLogCode(ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, GetObjectName(), sb);

				AppendEndObjectSecurityCode(sb);

				// Closes the GET conditional opened above; each statement generated between the If
				// and here belongs to it.
				sb.Append("\r\nEndIf");

				// StartPage is emitted after the EndIf, so it runs on every request, not only on
				// GET.
				sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
			}

            // Dynamic layout code for Start is appended in both sequences as the last part of the
            // body.
            AppendDynamicLayoutStandardCode(sb, "Start");

			return sb.ToString();
        }

        /// <summary>
        /// Returns the generated Refresh event body as a string, ending in both sequences with a
        /// call to the user's RefreshPage event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Refresh")]
        public string GenerateRefreshEvent()
        {
            bool isMaster = MasterPageHelper.IsMasterPage(DesignerHelper.GetRootNode(this.KBObject) as WebFormNode);
            StringBuilder sb = new StringBuilder();

            // As in Start, code taken from the layout precedes everything generated below.
            AppendEventCodeFromLayout(sb, "Refresh");

            if (isMaster)
            {
                AppendStartObjectSecurityCode(sb);

                // The wizard data is loaded only when a main wizard node is found.
                if (GetWizardMainNode() != null)
                    AppendWizardSDTLoad(sb);

                // In the master-page sequence Refresh also calls StartPage, inside the security
                // block and before the page's initialization code.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));

                InitializeConditionalConfirm(sb);

                CodeGridsInitialization(sb);

                AppendMultipleSelectionInitializationCode(sb);

                CodeAttributesInitialization(sb);
                CodeVariablesInitialization(sb);

                CodeInitializeStandAloneActionsRefresh(sb);

                // For each grid, the selection, run-time selection and SDT routines are emitted in
                // this order, followed by a blank line as a separator.
                foreach (BaseGridNode gridNode in this.SelectGrids())
                {
                    CodeUpdateMultipleSelectionVariables(sb, gridNode);
                    CodeUpdateRunTimeSelection(sb, gridNode);
                    CodeUpdateSDTRoutines(sb, gridNode);
                    sb.AppendLine();

                    // Grid state load code is generated only for grids that save their state.
                    if (gridNode.SavesGridState())
                    {
                        // The grid state code goes into its own builder first, so it can be
                        // checked for emptiness before deciding whether to wrap it.
                        StringBuilder sbGridState = new StringBuilder();
                        gridNode.GenerateGridStateLoadCode(sbGridState);
                        // When the grid produced no state code, nothing is written, so no empty
                        // If/EndIf pair appears in the output.
                        if (!string.IsNullOrEmpty(sbGridState.ToString()))
                        {
                            // The state load is wrapped so that it runs only on GET requests.
                            sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
                            sb.Append(sbGridState);
                            sb.AppendLine("EndIf");
                        }
                    }
				}

                CodeInitializeComboActions(sb);

                // Security checks for all controls are emitted after the combo actions, and before
                // the attribute SDT routines and RefreshPage.
                CodeCheckAllSecurity(sb);

                CodeUpdateAttributesSDTRoutines(sb);

                // RefreshPage is called last inside the security block; the line break after it
                // separates it from the closing security code.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
                sb.AppendLine();

                AppendEndObjectSecurityCode(sb);
			}
			else
			{
                // In the non-master sequence each grid first emits its own refresh code, and only
                // then are its paging, selection and SDT updates added.
                foreach (BaseGridNode gridNode in this.SelectGrids())
                {
                    gridNode.GenerateRefreshCode(sb);
					CodeUpdatePagingControls(sb, gridNode);
                    CodeUpdateMultipleSelectionVariables(sb, gridNode);
                    CodeUpdateRunTimeSelection(sb, gridNode);
                    CodeUpdateSDTRoutines(sb, gridNode);
				}

				// Conditional confirm variables are updated once, after all grids have been
				// handled.
				CodeUpdateConditionalConfirmVariables(sb);

				CodeInitializeComboActions(sb);

                CodeUpdateAttributesSDTRoutines(sb);

                CodeCheckAllSecurity(sb);

                // RefreshPage is called after the security checks, so it runs last in this
                // sequence, before the dynamic layout code.
                sb.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
			}  

            AppendDynamicLayoutStandardCode(sb, "Refresh");

            return sb.ToString();
        }

		/// <summary>
		/// Passes this node to PopOverHelper with the flag set to false; the generated pop-over
		/// code goes into the caller's builder.
		/// </summary>
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			PopOverHelper.AppendPopOverControlsCode(sb, this, false);
		}
	}
}
