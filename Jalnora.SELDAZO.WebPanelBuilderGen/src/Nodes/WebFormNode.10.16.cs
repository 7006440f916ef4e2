/*
 * Emits lines of generated event code into a caller-supplied StringBuilder, while the class
 * attributes declare the controls, methods and variables the generated form carries. Grid
 * rows-per-page setup, line separator controls, Attributes-node SDT loads, SDT grid refresh steps
 * and wizard main SDT setup each come from their own method. Nothing is kept between calls: each
 * method reads the node tree (SelectGrids, SelectElements, GetWizardMainNode) and appends text.
 * The order of the emitted lines is fixed inside each method, but the order in which the methods
 * run is up to their callers.
 */
using System;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;
using System.Security.Cryptography;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Enums;
using AppResources = Jalnora.SELDAZO.ObjectDesigner.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ControlDef

	// Every ControlDef in this group uses ControlType_Enum.Button and Generated visibility, even
	// where the key names a table, section or user control; the fourth argument is the generated
	// control name, which can differ from the key (for example PopOverSection becomes
	// PopOver_Section).
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "TableConditionalConfirm", true)]
	#endregion

	#region MethodDef

	[MethodDef("RefreshPage", MethodType_Enum.In, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Generated, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.In, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.In, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Generated, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Generated, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.In, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	#endregion

	#region ControlDef
	[ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "PopOver_UC", true)]
	#endregion

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	#region ControlDef
	[ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Generated, "PopOver_WC", true)]
	#endregion

	#region VariableDef
	[VariableDef("Message", VariableVisibilityType_Enum.Returned, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Returned, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Returned, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Evaluable, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Evaluable, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Returned, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Returned, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Returned, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Returned, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Returned, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Evaluable, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Evaluable, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Evaluable, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Returned, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Returned, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Evaluable, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Returned, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Returned, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Evaluable, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Evaluable, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Returned, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Returned, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Returned, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Returned, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Returned, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Returned, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Returned, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Returned, "GridColumn", true)]
	#endregion

	#region MethodDef
	[MethodDef("Start", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event_PageControls, MethodVisibilityType_Enum.Private, "Refresh", false)]
	#endregion


    #region VariableDef
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Returned, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Returned, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Returned, "K2BFilterValuesSDTItem_{InternalName}", true)]
	#endregion

	#region VariableDef
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Returned, "FoundColumn", true)]
	#endregion

	#region VariableDef
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Returned, "WizardStepCompleted", true)]
	#endregion

	#region VariableDef
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Returned, "SavedGridView", true)]
	#endregion

	#region VariableDef
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Returned, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Returned, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Returned, "WizardItemInCollection", true)]
	#endregion

	#region VariableDef
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Returned, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Returned, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Returned, "PopOverSelectedUrl", true)]
	#endregion

	#region VariableDef
	[VariableDef("ActivityLogProperties")]
	#endregion

	#region VariableDef
	[VariableDef("ActivityLogProperty")]
	#endregion

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
		IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{

		// Appends, for each paged grid, code that loads a stored rows-per-page value, falls back
		// to the grid default, and applies the result.
		void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			// SelectGrids supplies the grids, so a form with no grids appends nothing.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// A grid must both page and have an application page size; if either is missing,
				// it gets no rows-per-page code at all.
				if (!grid.Paging || !grid.ApplicationPageSizeExists())
					continue;

				// The emitted call passes the program name and the grid's control name as a
				// literal, plus the RowsPerPage and RowsPerPageLoaded variables, which the
				// generated code then reads back.
				sb.AppendLine("K2BLoadRowsPerPage.Call(&PgmName, !\"" + grid.GetControlName("Grid") + "\", &" + grid.GetVariableName("RowsPerPage") + ", &" + grid.GetVariableName("RowsPerPageLoaded") + ")");
				// If nothing was loaded, the grid's DefaultRowsPerPage is written into the
				// variable as a literal; with a default of 20, the emitted line is "&<RowsPerPage>
				// = 20".
				sb.AppendLine("If not &" + grid.GetVariableName("RowsPerPageLoaded"));
				sb.AppendLine(String.Format("&{0} = {1}", grid.GetVariableName("RowsPerPage"), grid.DefaultRowsPerPage));
				sb.AppendLine("EndIf");
				// Copies the final value, loaded or default, into GridSettingsRowsPerPage so both
				// variables start out equal.
				sb.AppendLine("&" + grid.GetVariableName("GridSettingsRowsPerPage") + " = &" + grid.GetVariableName("RowsPerPage"));

				// Only WithBaseTable and SDTGrid grids get their Rows property set; other grid
				// types still get the variables assigned above, with no Rows line.
				if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable || grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					sb.AppendLine(grid.GetControlName("Grid") + ".Rows = &" + grid.GetVariableName("RowsPerPage"));
			}
		}

		// Appends setup code for every LineSeparator element through AddLineSeparatorUserControl,
		// in the order SelectElements returns them.
		void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			// With the Orchard generator, no line separator code is emitted at all.
			if (WebFormGenerator == WebFormGenerators_Enum.Orchard)
				return;

			foreach (LineSeparatorNode item in SelectElements("//LineSeparator"))
				AddLineSeparatorUserControl(item, sb);
		}

		// Appends a "Do" call to the UserSDTLoad method of each Attributes node that has a user
		// SDT parameter and has loading turned on.
		void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attNode in SelectElements(".//Attributes"))
			{
				// Both conditions are needed: a node with UserSDTParm set but UserSDTLoad false is
				// skipped, and a null UserSDTLoad converts to false.
				if (attNode.UserSDTParm == null || !Convert.ToBoolean(attNode.UserSDTLoad))
					continue;
				// The line break comes before each call rather than after it, so each call starts
				// on a fresh line and the last one ends without a trailing newline.
				sbRefresh.AppendFormat("\r\nDo {0}", attNode.GetMethodName("UserSDTLoad"));
			}
		}

		// Appends the refresh sequence for one SDT-based grid: filters, filter summary, data load,
		// sort, selection restore, the no-results table and the paging controls, in that order.
		void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Grids of any type other than SDTGrid get nothing from this method.
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
				return;
			// An SDT grid that has a wizard is also skipped, so none of the steps below are
			// emitted for it.
			if (baseGridNode.HasWizard())
				return;

			// A blank line separates this grid's block from whatever the caller has already
			// appended.
			sbRefresh.AppendLine();
			if (baseGridNode.ApplicationFiltersExists())
				baseGridNode.AppendApplicationFiltersCode(sbRefresh);

			if (baseGridNode.FilterSummaryExists())
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));

			// The load call is emitted every time once the checks above pass; the filter code
			// comes before it and the sort code after it in the output text.
			sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));

			// Sort code is left out when the data provider already orders the data, even if an
			// application sort exists.
			if (baseGridNode.ApplicationSortExists() && !baseGridNode.IsOrderedByDataProvider)
				baseGridNode.AppendApplicationSortCode(sbRefresh);

			if (baseGridNode.MultiRowSelectionExists())
			{
				// Selection restore follows the load and sort lines in the emitted text, behind
				// its own blank line.
				sbRefresh.AppendLine();
				baseGridNode.AppendRestoreSelectionCode(sbRefresh);
			}

			if (baseGridNode.NoResultsFoundTable)
			{
				// The no-results table shows only on the first page with an empty SDT collection;
				// on page 2 with a count of 0, the Else branch hides it.
				sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}

			// The paging controls update comes last in the emitted block.
			if (baseGridNode.PagingControlsExist())
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
		}

		// NoInlining keeps this call from being inlined. It returns null for every method
		// definition, whatever argument is passed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition; like GetMethodParameters above, it ignores
		// its argument and is marked NoInlining.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Hands off to the wizard main node so it can append its SDT setup code; when
		// GetWizardMainNode returns null, nothing is appended.
		void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode node = GetWizardMainNode();
			if (node != null)
			{
				node.AddWizardMainSDT(sb);
			}
		}
	}

}
