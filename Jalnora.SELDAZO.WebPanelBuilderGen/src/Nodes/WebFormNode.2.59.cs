/*
 * Builds the source text of generated web panel events and returns it as strings. Each public
 * method is tagged with BaseDesignerNodeMethodImplementer, naming one of the MethodDef entries
 * declared on the class. The confirm generators walk descendant Action elements marked for
 * conditional confirmation. They dispatch on the ConfirmationSubId variable and hide the
 * TableConditionalConfirm control. GenerateRefreshEvent collects layout code, per-grid code and
 * helper routines into one StringBuilder. The order of those steps depends on whether the root
 * node is a WebFormNode. The three page stubs return only a comment line.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.SpecificImplementation;
using Jalnora.Udm.Framework;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.UI;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Common.Helpers.Xml;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, methods and variables that generated code refers to
	// by name. For example, the "ConfirmYes" MethodDef pairs with the
	// BaseDesignerNodeMethodImplementer("ConfirmYes") method below. Several variable names carry
	// an {InternalName} placeholder.
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Form, "LineSeparatorUserControl", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.LocalCached, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.LocalCached, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.LocalCached, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.LocalCached, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.LocalCached, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.LocalCached, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.LocalCached, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.LocalCached, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.LocalCached, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.LocalCached, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.LocalCached, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.LocalCached, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.LocalCached, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.LocalCached, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.LocalCached, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.LocalCached, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.LocalCached, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Normal, MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.LocalCached, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Normal, MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.LocalCached, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.LocalCached, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.LocalCached, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.LocalCached, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.LocalCached, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.LocalCached, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.LocalCached, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.LocalCached, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.LocalCached, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.LocalCached, "FoundColumn", true)]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Emits the ConfirmYes body. It returns null rather than text when no action needs
		// conditional confirmation.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder sb = new StringBuilder();
			// The confirm table is hidden before dispatching, so it is closed whichever branch the
			// Do Case takes.
			sb.AppendFormat("{0}.Visible = False", TableConditionalConfirm);
			sb.Append("\r\nDo Case");
			bool hasCases = false;
			// Matches any descendant Action whose Confirm attribute equals "Conditional". Each
			// match contributes one Case branch, in document order.
			foreach (ActionNode actNode in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				// The Case always compares against UserSub, even when the Do target below is
				// SetRowPosition. With UserSub "X" and no SetRowPosition, this emits a tab, then
				// Case &ConfirmationSubId = !"X", and on the next line two tabs, then Do X.
				sb.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", ConfirmationSubId, actNode.ViewState["UserSub"]);
				// When SetRowPosition is present it becomes the called routine instead of UserSub.
				if (actNode.ViewState["SetRowPosition"] != null)
				{
					sb.AppendFormat("\r\n\t\tDo {0}", actNode.ViewState["SetRowPosition"]);
				}
				else
				{
					sb.AppendFormat("\r\n\t\tDo {0}", actNode.ViewState["UserSub"]);
				}
				hasCases = true;
			}
			sb.Append("\r\nEndCase");
			// Without any Case branch the text would be an empty Do Case / EndCase block, so null
			// is returned instead.
			if (hasCases)
			{
				return sb.ToString();
			}
			return null;
		}

		// Emits the ConfirmNo body. It clears the pending sub id to an empty string and hides the
		// confirm table, so the next ConfirmYes matches no Case.
		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateConfirmNoEvent()
		{
			// Returns null when HasConditionalConfirm reports no conditional confirmation. This
			// mirrors ConfirmYes producing no code in the same situation.
			if (HasConditionalConfirm())
			{
				return string.Format("&{0} = \"\"\r\n{1}.Visible = False", ConfirmationSubId, TableConditionalConfirm);
			}
			else
			{
				return null;
			}
		}

		// Static default body for the RefreshPage event. The whole generated body is this single
		// comment line.
		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateRefreshPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page PostBack";
		}

		// Static default body for the StartPage event, a single comment line.
		[BaseDesignerNodeMethodImplementer("StartPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateStartPageSubroutine()
		{
			return "// This Method Will Be Invoked every Page Load";
		}

		// Static default body for the OpenPage event, a single comment line.
		[BaseDesignerNodeMethodImplementer("OpenPage")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateOpenPageSubroutine()
		{
			return "// This Method Will Be Invoked on Page Load only once";
		}

		// Emits the Refresh event. Code from the layout comes first and
		// AppendDynamicLayoutStandardCode comes last. The middle part depends on whether the root
		// node is a WebFormNode.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRefreshEvent()
		{
			StringBuilder sb = new StringBuilder();
			AppendEventCodeFromLayout(sb, "Refresh");

			// Root branch: security, the optional wizard SDT load and the user StartPage routine
			// come first. Initialization and per-grid updates follow, and the user RefreshPage
			// routine runs last.
			if (GetRootNode() is WebFormNode)
			{
				AppendMainObjectSecurityCode(sb);

				// Wizard SDT loading is emitted only when a wizard main node exists.
				if (GetWizardMainNode() != null)
				{
					AppendWizardSDTLoad(sb);
				}
				// Calls the routine stored under ViewState["StartPage"] after security and wizard
				// loading, but before conditional confirm, grid and variable initialization.
				sb.AppendFormat("\r\nDo {0}", ViewState["StartPage"]);

				InitializeConditionalConfirm(sb);
				CodeGridsInitialization(sb);
				AppendMultipleSelectionInitializationCode(sb);
				CodeAttributesInitialization(sb);
				CodeVariablesInitialization(sb);
				CodeInitializeStandAloneActionsRefresh(sb);

				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);
					CodeUpdateSDTRoutines(sb, grid);
					sb.AppendLine();

					if (grid.IsMain)
					{
						// A separate builder holds the GET-only code so its emptiness can be
						// tested before anything is added to sb.
						StringBuilder getCode = new StringBuilder();
						grid.GenerateHttpGetRefreshCode(getCode);
						// Wrapping happens only when the main grid produced code, which avoids
						// emitting an empty If / EndIf block.
						if (!string.IsNullOrEmpty(getCode.ToString()))
						{
							// Limits this grid code to requests whose HttpRequest method is GET.
							sb.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sb.Append(getCode);
							sb.AppendLine("EndIf");
						}
					}
				}
				CodeInitializeComboActions(sb);
				// In this branch the security check is emitted before the attributes SDT update.
				// The other branch uses the reverse order.
				CodeCheckAllSecurity(sb);
				CodeUpdateAttributesSDTRoutines(sb);

				// The user RefreshPage routine is called after all generated refresh code, so it
				// sees the state that code has set.
				sb.AppendFormat("\r\nDo {0}", ViewState["RefreshPage"]);
			}
			else
			{
				// Non-root branch: for each grid, dynamic groups are closed and paging controls
				// are updated first. This branch has no initialization steps.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.CloseDynamicGroups(sb);
					CodeUpdatePagingControls(sb, grid);
					CodeUpdateMultipleSelectionVariables(sb, grid);
					CodeUpdateRunTimeSelection(sb, grid);

					CodeUpdateSDTRoutines(sb, grid);
				}
				// Only this branch updates the conditional confirm variables. The root branch
				// initializes them through InitializeConditionalConfirm instead.
				CodeUpdateConditionalConfirmVariables(sb);
				CodeInitializeComboActions(sb);
				CodeUpdateAttributesSDTRoutines(sb);
				CodeCheckAllSecurity(sb);

				sb.AppendFormat("\r\nDo {0}", ViewState["RefreshPage"]);
			}
			// Runs after either branch, so dynamic layout code always follows the RefreshPage
			// call.
			AppendDynamicLayoutStandardCode(sb, "Refresh");
			return sb.ToString();
		}
	}
}
