/*
 * Generates the text of event and subroutine bodies for a web form node. It covers the ConfirmYes
 * and ConfirmNo handlers for actions with conditional confirmation, three placeholder page
 * subroutines, and the Refresh event. The class attributes declare logical names for variables,
 * hidden controls and methods. The generators turn those names into emitted identifiers through
 * GetVariableName, GetControlName and GetMethodName. The confirm handlers share the
 * ConfirmationSubId variable and the TableConditionalConfirm control, so the two must agree on how
 * they use them. Refresh follows one of two code paths, chosen by a flag on the part's root node,
 * and both paths end with the same dynamic layout code.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Parts.Layout;
using Jalnora.SELDAZO.Common.Parts.Layout.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a logical name (first argument) with the
	// name used in generated code. For example, "SelectedByDefault" becomes
	// "GridColumnSelectedByDefault", and MethodDef "StartPage" becomes 'U_StartPage'. The lookups
	// below, such as GetVariableName("ConfirmationSubId") and
	// GetControlName("TableConditionalConfirm"), use logical names declared here, so renaming an
	// entry changes the emitted code.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperties")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityLogProperty")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "Confirm_Hidden_ActionsTable", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.BUTTON, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "I_ButtonConfirmYes", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "TableConditionalConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.BUTTON, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "I_ButtonConfirmNo", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PROTECTED, "Refresh", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PROTECTED, "Start", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.HIDDEN, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.HIDDEN, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SUBROUTINE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.HIDDEN, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PROTECTED, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.EVENT, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PROTECTED, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.USERCONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "PopOver_UC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBCOMPONENT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "PopOver_WC", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SECTION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "PopOver_Section", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "Table_LineSeparator_ContextHelp_Container", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBUSERCONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "LineSeparatorUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.WEBUSERCONTROL, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "ContextHelpUserControl", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SECTION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "Section_CondConf_Dialog", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SECTION, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.HIDDEN, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Builds the ConfirmYes body. It hides the confirmation table, then emits a Do Case with
		// one Case per action whose Confirm attribute is "Conditional". Each Case compares
		// ConfirmationSubId with that action's UserSub method name. For two such actions A and B,
		// the output is the hide line, then Do Case, then a Case and Do line for A, the same for
		// B, then EndCase.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			// The hide statement comes before the Do Case, so the dialog closes whether or not any
			// Case matches at run time.
			StringBuilder generatedCode = new StringBuilder();
			generatedCode.AppendFormat("{0}.Visible = False", GetControlName("TableConditionalConfirm"));
			generatedCode.Append("\r\nDo Case");
			// Records whether the query matched at least one action. Without it, a Do Case/EndCase
			// block with no cases would be returned.
			bool conditionalConfirmExists = false;
			// The ".//" query searches every descendant of this node, not only its direct
			// children. Each match is cast to ActionNode, so a matching element of another node
			// type would throw InvalidCastException.
			foreach (ActionNode actionNode in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				conditionalConfirmExists = true;
				// The dispatch key is the action's UserSub method name. A Case is taken only when
				// ConfirmationSubId holds exactly that name.
				generatedCode.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetVariableName("ConfirmationSubId"), actionNode.GetMethodName("UserSub"));
				// Actions that need a row position call their SetRowPosition method instead of
				// UserSub directly. Either way, the Case is selected by the UserSub name.
				if (actionNode.RequiresRowPosition)
				{
					generatedCode.AppendFormat("\r\n\t\tDo {0}", actionNode.GetMethodName("SetRowPosition"));
				}
				else
				{
					generatedCode.AppendFormat("\r\n\t\tDo {0}", actionNode.GetMethodName("UserSub"));
				}
			}
			// EndCase is always appended, but the built text is kept only when at least one Case
			// was written.
			generatedCode.Append("\r\nEndCase");
			if (conditionalConfirmExists)
			{
				// When no conditional action exists, the method returns null rather than the hide
				// line plus the empty Do Case, so no ConfirmYes body is produced.
				return generatedCode.ToString();
			}
			return null;
		}

		// Builds the ConfirmNo body. It resets ConfirmationSubId to an empty string and hides the
		// confirmation table, so a later ConfirmYes dispatch no longer carries the previous
		// action's UserSub name.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// Only nodes for which HasConditionalConfirm reports true get a body. The generated
			// text is two lines: the empty-string assignment to ConfirmationSubId, then the
			// Visible = False line for TableConditionalConfirm.
			if (HasConditionalConfirm())
			{
				return $"&{GetVariableName("ConfirmationSubId")} = \"\"" +
					$"\r\n{GetControlName("TableConditionalConfirm")}.Visible = False";
			}
			return null;
		}

		// The static page-subroutine generators return a single comment line as the starting body
		// of subroutines declared through MethodDef. They read no node state, so every form gets
		// the same text.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

		// Builds the Refresh event. Code from the layout comes first, followed by one of two
		// branches, and the dynamic layout standard code is appended last.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// The flag is read from the part's root node, not from this instance. If the root is
			// not a WebFormNode, the "as" cast yields null and reading the property throws
			// NullReferenceException.
			bool includeStartCode = (Part.RootNode as WebFormNode).IncludeStartCodeInRefresh;
			StringBuilder stringBuilder = new StringBuilder();
			AppendEventCodeFromLayout(stringBuilder, "Refresh");

			// When true, Refresh also carries the full start-up sequence. That sequence is wrapped
			// between the start and end object security code, and the steps run in the order they
			// are appended here.
			if (includeStartCode)
			{
				AppendStartObjectSecurityCode(stringBuilder);
				// The wizard SDT load is emitted only when a wizard main node exists, and it is
				// placed ahead of the call to StartPage.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(stringBuilder);
				}
				// The call to StartPage is emitted before the confirm, grid, attribute and
				// variable initialization code that follows it in the generated text.
				stringBuilder.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
				InitializeConditionalConfirm(stringBuilder);
				CodeGridsInitialization(stringBuilder);
				AppendMultipleSelectionInitializationCode(stringBuilder);
				CodeAttributesInitialization(stringBuilder);
				CodeVariablesInitialization(stringBuilder);
				CodeInitializeStandAloneActionsRefresh(stringBuilder);

				// For each grid, the selection, run-time selection and SDT update code is emitted,
				// followed by a blank line that separates one grid's block from the next.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(stringBuilder, grid);
					CodeUpdateRunTimeSelection(stringBuilder, grid);
					CodeUpdateSDTRoutines(stringBuilder, grid);
					stringBuilder.AppendLine();
					// The grid-state load is emitted only for grids that save their state.
					if (grid.SavesGridState)
					{
						StringBuilder gridStateCode = new StringBuilder();
						grid.AppendLoadGridStateCode(gridStateCode);
						// The load code is checked for emptiness first, so a grid that produces no
						// load code adds no empty If/EndIf block.
						if (!string.IsNullOrEmpty(gridStateCode.ToString()))
						{
							// The generated condition limits restoring grid state to GET requests,
							// so requests with other HTTP methods skip it.
							stringBuilder.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							stringBuilder.Append(gridStateCode.ToString());
							stringBuilder.AppendLine("EndIf");
						}
					}
				}

				CodeInitializeComboActions(stringBuilder);
				// In this branch, security checks come before the attribute SDT updates. The else
				// branch emits the same two calls in the opposite order.
				CodeCheckAllSecurity(stringBuilder);
				CodeUpdateAttributesSDTRoutines(stringBuilder);
				// RefreshPage is called after all generated initialization and security code, so
				// user code in it runs against the prepared state.
				stringBuilder.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
				stringBuilder.AppendLine();
				// Closes the object security block opened by AppendStartObjectSecurityCode before
				// the start-up sequence.
				AppendEndObjectSecurityCode(stringBuilder);
			}
			else
			{
				// Without start code, each grid emits its own refresh code and paging-control
				// updates. StartPage and the initialization steps are left out entirely.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.AppendRefreshCode(stringBuilder);
					CodeUpdatePagingControls(stringBuilder, grid);
					CodeUpdateMultipleSelectionVariables(stringBuilder, grid);
					CodeUpdateRunTimeSelection(stringBuilder, grid);
					CodeUpdateSDTRoutines(stringBuilder, grid);
				}
				// Only the variables for conditional confirmation are updated here, in place of
				// the InitializeConditionalConfirm call used in the start-up branch.
				CodeUpdateConditionalConfirmVariables(stringBuilder);
				CodeInitializeComboActions(stringBuilder);
				CodeUpdateAttributesSDTRoutines(stringBuilder);
				CodeCheckAllSecurity(stringBuilder);
				stringBuilder.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
			}

			// Runs after either branch, so the layout's Refresh standard code always ends the
			// event body.
			AppendDynamicLayoutStandardCode(stringBuilder, "Refresh");

			return stringBuilder.ToString();
		}
	}
}
