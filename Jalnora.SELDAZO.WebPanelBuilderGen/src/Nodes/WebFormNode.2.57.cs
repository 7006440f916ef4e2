/*
 * Generates the source text for a web form's events: the ConfirmYes and ConfirmNo handlers used by
 * actions that need conditional confirmation, the placeholder bodies of the user-extensible
 * StartPage, OpenPage and RefreshPage subroutines, and the Refresh event. The class attributes
 * declare the variables, controls and methods that these generators look up by key through
 * GetVariableValue, GetControlVariableValue and GetEventVariableValue. The Refresh generator
 * appends layout-defined Refresh code first and dynamic-layout code last. Between those, it emits
 * one of two sequences, depending on whether the root form uses a live layout.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Language.Parser;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutControlRelationNodes;
using Jalnora.SELDAZO.Common.Controls.DataControls;
using LanviRa.Utils;
using DataSource = Jalnora.SELDAZO.WebPanelBuilderGen.Utils.DataSource;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys that the methods below pass to the lookup helpers, such as ConfirmationSubId,
	// TableConditionalConfirm, StartPage and RefreshPage, are declared by these attributes, each
	// paired with the name it is generated under.
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Normal, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Normal, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Normal, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Normal, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Normal, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Normal, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Normal, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Normal, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.NotGenerate, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Extensible, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.NotGenerate, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Extensible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Extensible, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Normal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Extensible, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode,IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, 
								IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
								ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{

		// Builds a Do Case block with one Case per conditional-confirm action, matching the stored
		// ConfirmationSubId against that action's UserSub value, and returns null when no such
		// action exists.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder sb = null;
			bool hasConditionalConfirm = false;

			sb = new StringBuilder();

			// The confirmation table is hidden before the Do Case block, so it is hidden whichever
			// case matches, including when none does.
			sb.AppendFormat("{0}.Visible = False", GetControlVariableValue("TableConditionalConfirm"));

			sb.Append(@"
Do Case");
			// The cases follow the order in which SelectElements returns the matching Action
			// nodes, and each Case compares against a literal built from the action's UserSub
			// value.
			foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				sb.AppendFormat(@"
	Case &{0} = !""{1}""", GetVariableValue("ConfirmationSubId"), action.GetVariableValue("UserSub"));
				// A grid action runs its SetRowPosition subroutine instead of calling UserSub
				// directly. Its Case is still keyed on UserSub, so ConfirmationSubId holds the
				// UserSub value for both kinds of action.
				if (action.IsGridAction())
				{
					sb.AppendFormat(@"
		Do {0}", action.GetVariableValue("SetRowPosition"));
				}
				else
				{
					sb.AppendFormat(@"
		Do {0}", action.GetVariableValue("UserSub"));
				}

				hasConditionalConfirm = true;
			}
			sb.Append(@"
EndCase");

			// With no conditional action, the text would be only the hide line and an empty Do
			// Case, so nothing is returned and the caller gets null.
			if (hasConditionalConfirm)
				return sb.ToString();

			return null;
		}

		// Emits two lines that clear ConfirmationSubId and hide the confirmation table. After
		// that, a later ConfirmYes finds no matching Case. Returns null when HasConditionalConfirm
		// reports no conditional confirmation.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			if (HasConditionalConfirm())
			{
				return String.Format(@"&{0} = """"
{1}.Visible = False", GetVariableValue("ConfirmationSubId"), GetControlVariableValue("TableConditionalConfirm"));
			}

			return null;
		}

		// The returned body is a single comment line in the generated language, giving the
		// user-extensible RefreshPage subroutine a non-empty body.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{

			return "// This Method Will Be Invoked on Page PostBack";

		}
		// Same as RefreshPage: the generated StartPage body is only a comment line.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{

			return "// This Method Will Be Invoked every Page Load";

		}

		// Same as RefreshPage: the generated OpenPage body is only a comment line.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{

			return "// This Method Will Be Invoked on Page Load only once";

		}
		
		
		// Assembles the Refresh event from the layout's own Refresh code, then either the
		// live-layout or the non-live sequence, then dynamic-layout code. Both sequences end by
		// calling the RefreshPage subroutine.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = null;

			// The root node, not this node, decides which branch is taken.
			bool isLiveLayout = SettingsHelper.IsLiveLayout(Context.RootNode as WebFormNode);

			sb = new StringBuilder();
			AppendEventCodeFromLayout(sb, "Refresh");

			// The live-layout sequence does the following in order: security, wizard load when a
			// wizard main node exists, a call to StartPage, initialization routines, per-grid
			// updates, combo actions, a security check, attribute SDT updates, and RefreshPage.
			if (isLiveLayout)
			{
				AppendMainObjectSecurityCode(sb);

				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sb);
				}

				// StartPage is called before the conditional confirm, grid, attribute and variable
				// initialization code, so user code in StartPage runs before that code.
				sb.AppendFormat(@"
Do {0}", GetEventVariableValue("StartPage"));

				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);

				// For each grid, the multiple-selection, run-time selection and SDT update code is
				// emitted, followed by a blank line.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, gridNode);
					CodeUpdateRunTimeSelection(sb, gridNode);
					CodeUpdateSDTRoutines(sb, gridNode);
					sb.AppendLine();

					// Code that should run only on GET requests is wrapped in an If on
					// &HttpRequest.Method. If the grid produces an empty string, no If block is
					// emitted at all.
					if (gridNode.HasRefreshOnGetCode())
					{
						StringBuilder gridCode = new StringBuilder();
						gridNode.AppendRefreshOnGetCode(gridCode);
						if (!String.IsNullOrEmpty(gridCode.ToString()))
						{
							sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sb.Append(gridCode.ToString());
							sb.AppendLine("EndIf");
						}
					}
				}

				CodeInitializeComboActions(sb);
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);

				//Event that must be called on page refresh
				sb.AppendFormat(@"
Do {0}", GetEventVariableValue("RefreshPage"));
			}
			else
			{
				// In the non-live sequence, each grid emits its own refresh code and
				// paging-control updates before the shared per-grid updates. Conditional confirm
				// variables are updated here rather than initialized.
				foreach (BaseGridNode gridNode in SelectGrids())
				{
					gridNode.AppendRefreshCode(sb);
					CodeUpdatePagingControls(sb, gridNode);
					CodeUpdateMultipleSelectionVariables(sb, gridNode);
					CodeUpdateRunTimeSelection(sb, gridNode);
					CodeUpdateSDTRoutines(sb, gridNode);
				}

				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				// Here the security check comes after the attribute SDT updates, the reverse of
				// the live-layout order.
				CodeCheckAllSecurity(sb);

				//Event that must be called on page refresh
				sb.AppendFormat(@"
Do {0}", GetEventVariableValue("RefreshPage"));
			}

			// Dynamic-layout code is appended after the RefreshPage call in both branches, so it
			// is the last text in the generated event.
			AppendDynamicLayoutStandardCode(sb, "Refresh");
			return sb.ToString();
		}		
	}
}
