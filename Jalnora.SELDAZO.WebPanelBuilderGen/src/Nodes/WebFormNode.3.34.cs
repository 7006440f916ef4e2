/*
 * Builds the text of the form's Refresh event as generated source, choosing between two bodies
 * based on what GetLastParentForm returns for the node's inner work variable. Without a parent
 * WebFormNode, the layout's own Refresh code is discarded and replaced by startup code: layout
 * start, grid and variable initialization, wizard data load, per-grid updates, confirmation
 * variables, security start, and a closing call to either the stand-alone action refresh or
 * StartPage. With one, the layout code is kept and followed by dynamic-layout code and a call to
 * RefreshPage. Both paths then get a second per-grid pass, combo action setup and a security
 * check, in that order, all written into one StringBuilder that is returned as a string.
 */
using System.Text;

using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.SELDAZO.Common.Helpers.Prompt;
using Jalnora.SELDAZO.Common.Helpers.Theme;
using Jalnora.SELDAZO.Common.Helpers.WPBuilder;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Packages.Editors.UI;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Control.ColaborationPanel;
using Jalnora.SELDAZO.WebPanel.ThemeBuilderUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Node.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and methods the node contributes, each with
	// a visibility and a generated name. The MethodDef entries named StartPage and RefreshPage are
	// the ones the Refresh generator below calls through their reference names.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]

	[VariableDef("Message", VariableVisibilityType_Enum.OutputAndInput, "Message", false)]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.OutputAndInput, "TrnContext", false)]

	[VariableDef("Window", VariableVisibilityType_Enum.OutputAndInput, "Window", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OutputAndInput, "TrnContextAtt", false)]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OutputAndInput, "ServerDateVariable", true)]

	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OutputAndInput, "ServerNowVariable", true)]

	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OutputAndInput, "GridStateFilterValue", true)]

	[VariableDef("GridStateKey", VariableVisibilityType_Enum.OutputAndInput, "GridStateKey", true)]

	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OutputAndInput, "ConfirmationRequired", true)]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OutputAndInput, "ConfirmMessage", true)]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OutputAndInput, "LineSeparatorControlsListItem", true)]

	[VariableDef("HttpRequest", VariableVisibilityType_Enum.OutputAndInput, "HttpRequest", false)]

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OutputAndInput, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.OutputAndInput, "WizardData", true)]

	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.OutputAndInput, "ColumnTitle", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OutputAndInput, "GridColumnSelectedByDefault", true)]

	[VariableDef("AttributeName", VariableVisibilityType_Enum.OutputAndInput, "AttributeName", true)]

	[VariableDef("GridColumns", VariableVisibilityType_Enum.OutputAndInput, "GridColumns", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.OutputAndInput, "CurrentColumn", true)]

	[VariableDef("GridColumn", VariableVisibilityType_Enum.OutputAndInput, "GridColumn", true)]

	[MethodDef("Start", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OutputAndInput, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OutputAndInput, "SELDAZOFilterValuesSDT_{InternalName}", true)]

	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OutputAndInput, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("FoundColumn", VariableVisibilityType_Enum.OutputAndInput, "FoundColumn", true)]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.OutputAndInput, "WizardStepCompleted", true)]

	[VariableDef("SavedGridView", VariableVisibilityType_Enum.OutputAndInput, "SavedGridView", true)]

	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OutputAndInput, "WizardItemIndex", true)]

	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OutputAndInput, "WizardMainSDT", true)]

	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OutputAndInput, "WizardItemInCollection", true)]

	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "PopOver_Section")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Data, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Data, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Hidden, "PopOver_WC")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.OutputAndInput, "PopOverControls", true)]

	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.OutputAndInput, "PopOverControlsItem", true)]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.OutputAndInput, "PopOverSelectedUrl", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
				IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
				ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Ties this generator to the "Refresh" entry declared among the MethodDef attributes on
		// the class.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			// Layout code goes in first so that, on the parent-form path, it comes before the
			// dynamic-layout code. On the other path it is thrown away when the builder is
			// replaced.
			StringBuilder code = new StringBuilder();
			AppendEventCodeFromLayout(code, "Refresh");

			// The `as` cast passes null when the inner work variable is not a WebFormNode. The
			// negated `is` check then sends both a null result and any non-WebFormNode result into
			// this standalone branch, so only a real parent WebFormNode takes the else path.
			if (!(GetLastParentForm(VariableNode.GetInnerWorkVariable(this) as WebFormNode) is WebFormNode))
			{
				// Replacing the builder drops the layout Refresh code appended above, so this
				// branch emits only the startup sequence that follows.
				code = new StringBuilder();
				CodeStartNewLayout(code);
				CodeGridsInitialization(code);
				CodeVariablesInitialization(code);
				AppendWizardSDTLoad(code);

				// For each grid, SDT routines and run-time selection come first, paging controls
				// only when PagingEnabled is true, then multiple-selection variables. A grid with
				// paging off skips just the paging step.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateSDTRoutines(code, grid);
					CodeUpdateRunTimeSelection(code, grid);

					if (grid.PagingEnabled)
					{
						CodeUpdatePagingControls(code, grid);
					}
					CodeUpdateMultipleSelectionVariables(code, grid);
				}
				CodeUpdateConditionalConfirmVariables(code);

				CodeStartObjectSecurity(code);

				// When a wizard main node exists, the branch ends with the stand-alone actions
				// refresh instead of a StartPage call.
				if (GetWizardMainNode() != null)
				{
					CodeInitializeStandAloneActionsRefresh(code);
				}
				else
				{
					// GetMethodReferenceName resolves the generated name for the StartPage entry,
					// the external 'U_StartPage' event. The leading "\r\n" puts the Do statement
					// on its own line after whatever code precedes it.
					code.AppendFormat("\r\nDo {0}", CheckerUtil.GetMethodReferenceName(this, "StartPage"));
				}
			}
			else
			{
				// On the parent-form path the layout code stays in the builder and is followed by
				// dynamic-layout code. It then gets a Do of RefreshPage, the external
				// 'U_RefreshPage' event declared on the class.
				AppendDynamicLayoutStandardCode(code, "Refresh");
				code.AppendFormat("\r\nDo {0}", CheckerUtil.GetMethodReferenceName(this, "RefreshPage"));
			}

			// This loop runs after either branch, so on the standalone path each grid's SDT
			// routines and run-time selection are appended again after the calls made in the loop
			// above.
			foreach (BaseGridNode grid in SelectGrids())
			{
				CodeUpdateSDTRoutines(code, grid);
				if (IsMultipleFilterGrid(grid))
				{
					// Multiple-selection code is collected in its own builder so it can be wrapped
					// in a GET-only guard before being copied in. When the helper writes nothing,
					// nothing is added at all, not even an empty If/EndIf pair.
					StringBuilder filterValuesCode = new StringBuilder();

					CodeUpdateMultipleSelectionVariables(filterValuesCode, grid);
					if (filterValuesCode.ToString() != "")
					{
						// Insert places the If at position 0 without a line break. For helper
						// output "\r\nA", the result is "If &HttpRequest.Method =
						// HttpMethod.Get\r\nA\r\nEndIf". Output that does not start with a line
						// break would continue on the If line.
						filterValuesCode.Insert(0, "If &HttpRequest.Method = HttpMethod.Get");
						filterValuesCode.Append("\r\nEndIf");
						// AppendLine adds a line break after EndIf, so the following run-time
						// selection code starts on a new line.
						code.AppendLine(filterValuesCode.ToString());
					}
				}

				CodeUpdateRunTimeSelection(code, grid);
			}
			// Combo actions and the overall security check come last, after every grid pass, on
			// both paths.
			CodeInitializeComboActions(code);

			CodeCheckAllSecurity(code);

			return code.ToString();
		}
	}
}
