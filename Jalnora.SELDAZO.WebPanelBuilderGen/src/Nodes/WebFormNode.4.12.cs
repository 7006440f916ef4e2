/*
 * Builds the text of the generated Refresh event as one string of generated code.
 * GenerateRefreshEvent adds lines to a single StringBuilder in a fixed order: first code taken
 * from the layout, then one of two sequences chosen by IsImproved_2015_3, and last the dynamic
 * layout code for "Refresh". The improved sequence places its content between the object security
 * start and end code. It calls the StartPage and RefreshPage hooks, emits setup and per-grid code,
 * and uses AppendActionGroupVisibilityUpdates to refresh action groups that sit outside grids. The
 * older sequence emits less per-grid code, adds paging control updates, and has no security
 * wrapper.
 */
using System;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Descriptors;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.Expressions;

using Jalnora.Genexus.Common;
using Jalnora.Common.Diagnostics;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Log;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.IDEManagers;
using Jalnora.SELDAZO.Common.ResolutionModifiers;
using Jalnora.SELDAZO.Common.ResolutionModifiers.FormMediaResources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.JsonModelHelpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Attributes.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Optimization;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.UI;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.UI.PropertyDescriptors;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GXGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Properties;

using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.StdStringTemplate;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// ****************************************************************************************************
	//  WebFormNode - Represents the web form (Implements the file generation methods)
	// ****************************************************************************************************
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IWebFormGenerator, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, IVariablesDefinitionGenerator, IRulesGenerator, IMethodsGenerator, IGetCommands, INodeGetDefaultValue, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
		Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// The attribute binds this generator to the method definition named "Refresh" among the
		// class's MethodDef attributes, which is declared with the name Refresh. The returned
		// string is the full body of that event. Helpers append to the shared StringBuilder and do
		// not return their output, so the order of the calls below is the order of the generated
		// lines.
		[BaseDesignerNodeMethodImplementer("Refresh")]
		public string GenerateRefreshEvent()
		{
			StringBuilder sbRefresh = new StringBuilder();
			// Code from the layout for the Refresh event is appended first on both paths, so it
			// comes before every generated line that follows.
			AppendEventCodeFromLayout(sbRefresh, "Refresh");

			// This flag picks between two fixed sequences. Anything added to only one branch will
			// be missing from forms generated through the other branch.
			if (IsImproved_2015_3)
			{
				// The opening security code pairs with AppendEndObjectSecurityCode near the end of
				// this branch. Everything appended between the two calls lands after the opening
				// code and before the closing code.
				AppendStartObjectSecurityCode(sbRefresh);

				// The wizard SDT load is emitted only when the form has a wizard main node. Forms
				// without one get no wizard loading code.
				if (GetWizardMainNode() != null)
					AppendWizardSDTLoad(sbRefresh);

				// Emits a Do call for the method defined as StartPage, declared with the name
				// 'U_StartPage'. It sits before all setup code, so user code in that hook runs
				// before the generated setup.
				sbRefresh.AppendLine("Do " + GenerateDoKeyword("StartPage"));

				// The setup steps are emitted once each, in this order, before any per-grid code:
				// conditional confirm, grids, multiple selection, attributes, variables, and then
				// stand-alone actions.
				InitializeConditionalConfirm(sbRefresh);
				CodeGridsInitialization(sbRefresh);
				AppendMultipleSelectionInitializationCode(sbRefresh);
				CodeAttributesInitialization(sbRefresh);
				CodeVariablesInitialization(sbRefresh);
				CodeInitializeStandAloneActionsRefresh(sbRefresh);

				// For each grid, code is emitted in this order: multiple-selection update, grid
				// configuration invocation, SDT-based refresh code, and a blank separator line.
				// Saved-view and configuration updates follow.
				foreach (BaseGridNode grid in SelectGrids())
				{
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
					sbRefresh.AppendLine();

					// The saved grid view code is considered only for grids that pass
					// IsValidStateHasAny. Other grids get no saved-view code at all.
					if (IsValidStateHasAny(grid))
					{
						// The text is collected separately first, so it can be tested for
						// emptiness. When UpdateSavedGridView returns nothing, no empty If/EndIf
						// pair is written.
						StringBuilder sbExternalCode = new StringBuilder();
						sbExternalCode.Append(UpdateSavedGridView(grid));

						if (!string.IsNullOrEmpty(sbExternalCode.ToString()))
						{
							// The saved-view update is wrapped in a generated condition on the
							// HTTP method, so it runs only for GET requests.
							sbRefresh.AppendLine("If &HttpRequest.Method = HttpMethod.Get");
							sbRefresh.Append(sbExternalCode);
							sbRefresh.AppendLine("EndIf");
						}
					}

					// AppendLine is used even when UpdateGridConfiguration returns an empty
					// string. In that case the result is a blank line rather than nothing.
					sbRefresh.AppendLine(UpdateGridConfiguration(grid));

					// On this path, only grids of type SDTGrid get the combo action subroutine.
					// The older path below emits it for every grid.
					if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
						grid.GenerateComboActionSubroutineCode(sbRefresh);
				}

				// Combo actions come before the security check, and the attribute SDT routines
				// come after it. The older path emits the routines before the security check.
				CodeInitializeComboActions(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);

				AppendActionGroupVisibilityUpdates(sbRefresh);

				// The 'U_RefreshPage' hook is called after all generated setup and per-grid code,
				// so user code there sees the state that code prepared. It is followed by a blank
				// line and then the closing security code.
				sbRefresh.AppendLine("Do " + GenerateDoKeyword("RefreshPage"));
				sbRefresh.AppendLine();

				AppendEndObjectSecurityCode(sbRefresh);
			}
			else
			{
				// In the older path, each grid gets its combo action subroutine first and its
				// paging control update second. Neither step depends on grid type, and paging
				// updates appear only on this path.
				foreach (BaseGridNode grid in SelectGrids())
				{
					grid.GenerateComboActionSubroutineCode(sbRefresh);
					CodeUpdatePagingControls(sbRefresh, grid);
					CodeUpdateMultipleSelectionVariables(sbRefresh, grid);
					AppendApplyGridConfigurationInvokation(sbRefresh, grid);
					AppendRefreshCodeForGridsBasedOnSDT(sbRefresh, grid);
				}

				// This path updates the conditional confirm variables, while the improved path
				// initializes them. The older path also has no StartPage call, no wizard load and
				// no security wrapper.
				CodeUpdateConditionalConfirmVariables(sbRefresh);
				CodeInitializeComboActions(sbRefresh);
				CodeUpdateAttributesSDTRoutines(sbRefresh);
				CodeCheckAllSecurity(sbRefresh);

				// The RefreshPage hook is the last line of this branch. Unlike the improved path,
				// no blank line or closing security code follows it.
				sbRefresh.AppendLine("Do " + GenerateDoKeyword("RefreshPage"));
			}

			// Dynamic layout code is appended on both paths after everything else. On the improved
			// path, it comes after the closing security code.
			AppendDynamicLayoutStandardCode(sbRefresh, "Refresh");

			return sbRefresh.ToString();
		}

		// Emits one Do call per action group that is not inside a grid, so each group's visibility
		// is recomputed during Refresh. This happens only for the Prime web form generator.
		private void AppendActionGroupVisibilityUpdates(StringBuilder sbRefresh)
		{
			// For any other WebFormGenerator value, nothing is appended.
			if (WebFormGenerator == WebFormGenerators_Enum.Prime)
			{
				// ".//ActionGroup" selects descendant ActionGroup elements. Groups that have a
				// BaseGridNode ancestor are filtered out. Each remaining group contributes a call
				// to its own UpdateVisibility method, in the order SelectElements returns them.
				foreach (ActionGroupNode groupNode in SelectElements<ActionGroupNode>(".//ActionGroup").Where(g => !g.IsInsideParentType<BaseGridNode>()))
					sbRefresh.AppendLine("Do " + groupNode.GenerateDoKeyword("UpdateVisibility"));
			}
		}
	}
}
