/*
 * Generates the source text of a web form's event and subroutine bodies as strings. Each generator
 * is linked to a method key declared in the class attributes through
 * BaseDesignerNodeMethodImplementer. The ConfirmYes and ConfirmNo bodies are built around the
 * ConfirmationSubId variable and the TableConditionalConfirm control, and the ConfirmYes cases
 * come from descendant Action nodes whose Confirm attribute is Conditional. The Refresh body calls
 * many helper generators in a fixed order into one shared StringBuilder, and that order differs
 * between the main form and other forms. The confirm generators return null instead of a body when
 * there is nothing conditional to confirm.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Framework.Properties;
using Jalnora.Common.Framework.Wizard;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Utils;

using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Ribbons.Groups;
using Jalnora.SELDAZO.WebPanelBuilderGen.Ribbons.Groups.WorkWithForWebAttributes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Web;


using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.Common.Framework.Context;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Interop.Exceptions;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Ribbons;
using Jalnora.Common.Messaging;
using Jalnora.Common.Messaging.Model;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Interop;
using Jalnora.Common.Utils;
using Jalnora.Common.Helpers.Security;
using Jalnora.Architecture.Common.Interop;
using Jalnora.Architecture.UI.Framework.Ribbons;
using Jalnora.Architecture.UI.Framework.Ribbons.Probes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Menus;
using Jalnora.SELDAZO.WebPanelBuilderGen.Ribbons;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utility;
using LanviRa.CmdUtils.WebFormControlsList;
using LanviRa.GenerationHelpers;
using Jalnora.Architecture.Common.Instrumentation;
using Jalnora.Common.Helpers.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.Architecture.Common.Utilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Utils.VersionControlUtils;
using LanviRa.Resources.File;
using Jalnora.Architecture.UI.Framework.UserControls;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common;
using Jalnora.Common.Framework.Properties;
using static Jalnora.SELDAZO.ObjectDesigner.Nodes.Tool;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Helpers.Properties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These ControlDef, MethodDef and VariableDef attributes declare the logical keys that the
	// generators below pass to GetControlName, GetMethodName and GetVariableName, such as
	// TableConditionalConfirm, ConfirmationSubId, StartPage and RefreshPage.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.VisibleAndSecured, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.VisibleAndSecured, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.VisibleAndSecured, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.VisibleAndSecured, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Internal, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "PopOver_Section", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.VisibleAndSecured, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Standard, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Standard, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Standard, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Standard, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{

		#region Event Methods

		// Builds a Do Case that dispatches on the stored ConfirmationSubId: each conditional
		// action gets a Case comparing it with that action's UserSub method name, and the matching
		// branch runs the action's routine.
		[BaseDesignerNodeMethodImplementer("ConfirmYes")]
		public string GenerateConfirmYesEvent()
		{
			StringBuilder codeEvt = new StringBuilder();

			// The confirmation table is hidden before the Do Case, so it closes whichever branch
			// runs, including when no Case matches.
			codeEvt.AppendFormat("{0}.Visible = False", GetControlName("TableConditionalConfirm"));
			codeEvt.Append("\r\nDo Case");

			bool allIfHasFullCode = false;

			// The ".//" path selects matching Action nodes at any depth below this node, not only
			// direct children.
			foreach (ActionNode action in SelectElements(".//Action[@Confirm = \"Conditional\"]"))
			{
				// For example, if the variable resolves to ConfirmationSubId and the action's
				// UserSub resolves to U_Delete, this emits a tab-indented line reading Case
				// &ConfirmationSubId = !"U_Delete".
				codeEvt.AppendFormat("\r\n\tCase &{0} = !\"{1}\"", GetVariableName("ConfirmationSubId"), action.GetMethodName("UserSub"));

				// Grid actions branch to the action's SetRowPosition method instead of calling
				// UserSub directly, even though the Case still compares against the UserSub name.
				if (action.IsGridAction)
					codeEvt.AppendFormat("\r\n\t\tDo {0}", action.GetMethodName("SetRowPosition"));
				else
					codeEvt.AppendFormat("\r\n\t\tDo {0}", action.GetMethodName("UserSub"));

				// Despite its name, this flag only records that at least one conditional action
				// was found.
				allIfHasFullCode = true;
			}
			codeEvt.Append("\r\nEndCase");

			// With zero conditional actions, the builder holds only the hide line and an empty Do
			// Case/EndCase, and that text is discarded.
			if (allIfHasFullCode)
				return codeEvt.ToString();

			return null;
		}

		[BaseDesignerNodeMethodImplementer("ConfirmNo")]
		public string GenerateConfirmNoEvent()
		{
			// When the form has a conditional confirm, choosing No clears the pending
			// ConfirmationSubId to an empty string and hides the confirmation table, so no action
			// routine runs.
			if (HasConditionalConfirm())
				return String.Format("&{0} = \"\"\r\n{1}.Visible = False",
						GetVariableName("ConfirmationSubId"),
						GetControlName("TableConditionalConfirm")
				        );
			return null;
		}

		[BaseDesignerNodeMethodImplementer("RefreshPage")]
		public static string GenerateRefreshPageSubroutine()
		{
			// The default body of the user-editable RefreshPage subroutine is only a comment line
			// in the generated language, which Refresh calls near its end.
			return "// This Method Will Be Invoked on Page PostBack";
		}

		[BaseDesignerNodeMethodImplementer("StartPage")]
		public static string GenerateStartPageSubroutine()
		{
			// The default body of StartPage is a comment placeholder, and the main-form branch of
			// Refresh calls it early.
			return "// This Method Will Be Invoked every Page Load";
		}

		[BaseDesignerNodeMethodImplementer("OpenPage")]
		public static string GenerateOpenPageSubroutine()
		{
			// The default body of OpenPage is a comment placeholder, and nothing in this file
			// calls it.
			return "// This Method Will Be Invoked on Page Load only once";
		}

		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// This holder is recreated for each grid that has an after-refresh event, so one
			// grid's event text never carries over to the next.
			StringBuilder codeEvt = null;
			// The as cast yields null when the document root is not a WebFormNode, and that null
			// is passed on to IsMainWebForm.
			bool isMainForm = IsMainWebForm(Document.Root as WebFormNode);
			StringBuilder code = new StringBuilder();
			// The layout's own Refresh event code is emitted first, ahead of both the main-form
			// and the secondary-form sequences.
			this.AppendEventCodeFromLayout(code, "Refresh");
			if (isMainForm)
			{
				// The start security code here and the end security code added last bracket the
				// whole main-form sequence.
				this.AppendStartObjectSecurityCode(code);
				// Wizard SDT loading is emitted only when a wizard main node exists, and it comes
				// before StartPage so that subroutine runs after the load.
				if (GetWizardMainNode() != null)
					this.AppendWizardSDTLoad(code);
				// StartPage is called before any grid, attribute or variable initialization code.
				code.AppendFormat("\r\nDo {0}", GetMethodName("StartPage"));
				this.InitializeConditionalConfirm(code);
				this.CodeGridsInitialization(code);
				this.AppendMultipleSelectionInitializationCode(code);
				this.CodeAttributesInitialization(code);
				this.CodeVariablesInitialization(code);
				this.CodeInitializeStandAloneActionsRefresh(code);

				// For each grid, the multiple-selection, run-time selection and SDT update code is
				// emitted in that order, followed by a line break.
				foreach (BaseGridNode bd in this.SelectGrids())
				{
					this.CodeUpdateMultipleSelectionVariables(code, bd);
					this.CodeUpdateRunTimeSelection(code, bd);
					this.CodeUpdateSDTRoutines(code, bd);
					code.AppendLine();

					// Grids without an after-refresh event skip the If block entirely.
					if (!bd.HasAfterRefreshEvent)
						continue;

					codeEvt = new StringBuilder();
					bd.AppendOnAfterGridRefreshEventCode(codeEvt);
					// Whitespace-only output is skipped so that no empty If/EndIf pair is emitted.
					if (string.IsNullOrWhiteSpace(codeEvt.ToString()))
						continue;

					// The grid's after-refresh code is wrapped so it runs only when the HTTP
					// request method is GET.
					code.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
					code.Append(codeEvt);
					code.AppendLine("EndIf");
				}
				this.CodeInitializeComboActions(code);
				this.CodeCheckAllSecurity(code);
				this.CodeUpdateAttributesSDTRoutines(code);
				// RefreshPage is called after all initialization and update code and before the
				// closing security code.
				code.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
				code.AppendLine();
				this.AppendEndObjectSecurityCode(code);
			}
			else
			{
				// Secondary forms skip security bracketing, StartPage and initialization, and emit
				// explicit grid refresh and paging updates for each grid instead.
				foreach (BaseGridNode bd in this.SelectGrids())
				{
					bd.AppendRefreshGridCode(code);
					this.CodeUpdatePagingControls(code, bd);
					this.CodeUpdateMultipleSelectionVariables(code, bd);
					this.CodeUpdateRunTimeSelection(code, bd);
					this.CodeUpdateSDTRoutines(code, bd);
				}
				// Only this branch emits the conditional-confirm variable update. The main-form
				// branch initializes the conditional confirm instead.
				this.CodeUpdateConditionalConfirmVariables(code);
				this.CodeInitializeComboActions(code);
				this.CodeUpdateAttributesSDTRoutines(code);
				// In this branch the attribute SDT routines come before the security check, which
				// is the reverse of the main-form order.
				this.CodeCheckAllSecurity(code);
				code.AppendFormat("\r\nDo {0}", GetMethodName("RefreshPage"));
			}
			// Dynamic layout code for the Refresh event is appended last in both branches, so it
			// follows the RefreshPage call.
			this.AppendDynamicLayoutStandardCode(code, "Refresh");
			return code.ToString();
		}
		#endregion
	}
}
