/*
 * Emits lines of generated event code into StringBuilders for a web form designer node, covering
 * the form's Start and Refresh handlers and wizard lookups. The Start-side helpers restore each
 * grid's saved rows-per-page value, add line separator start-up code and add wizard main start-up
 * code. The Refresh-side helpers add a "Do" call to reload each SDT-backed grid or attribute set,
 * plus filter, state, paging and empty-result handling around it. The wizard helpers find the
 * WizardMain element in the node tree and resolve which SDT variable name applies, depending on
 * whether this form sits inside a wizard.
 */
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes declare the controls, methods and
	// variables this node owns, each under a key and a name string; some names carry an
	// "{InternalName}" token, and a few VariableDef entries give only the key.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GenOnly, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GenOnly, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.GenOnly, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.GenOnly, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Appends code that restores each grid's persisted rows-per-page setting, for grids where
		// both AllowRowsPerPageSelection and PersistRowsPerPage are true; grids missing either
		// flag add nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(System.Text.StringBuilder sb)
		{
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				if (!gridNode.AllowRowsPerPageSelection)
				{
					continue;
				}
				if (!gridNode.PersistRowsPerPage)
				{
					continue;
				}
				// The emitted call passes the program name and the grid's control name as a quoted
				// literal, and fills the RowsPerPage and RowsPerPageLoaded variables by reference.
				sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + gridNode.GetControlName("Grid") + "\", &" + gridNode.GetVariableName("RowsPerPage") + ", &" + gridNode.GetVariableName("RowsPerPageLoaded") + ")");
				// When nothing was loaded, the generated code falls back to the grid's designer
				// default; with DefaultRowsPerPage 10 the fallback line reads "&<RowsPerPage
				// variable> = 10".
				sb.AppendLine("If not &" + gridNode.GetVariableName("RowsPerPageLoaded"));
				sb.AppendLine(string.Format("&{0} = {1}", gridNode.GetVariableName("RowsPerPage"), gridNode.DefaultRowsPerPage));
				sb.AppendLine("EndIf");
				// The settings copy is assigned after the fallback, so it always holds the final
				// value, whether loaded or default.
				sb.AppendLine("&" + gridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + gridNode.GetVariableName("RowsPerPage"));
				// Only grids with a base table or SDT grids get their Rows property set directly;
				// other grid types still get the variables but no Rows assignment.
				if (gridNode.GetShowGridType() == BaseGridNode.GridType_Enum.WithBaseTable || gridNode.GetShowGridType() == BaseGridNode.GridType_Enum.SDTGrid)
				{
					sb.AppendLine(gridNode.GetControlName("Grid") + ".Rows = &" + gridNode.GetVariableName("RowsPerPage"));
				}
			}
		}

		// Adds line separator start-up code only when WebFormGenerator is the enum's default
		// value; any other generator returns before anything is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(System.Text.StringBuilder sb)
		{
			if (WebFormGenerator != default(WebFormGenerators_Enum))
			{
				return;
			}
			// Each LineSeparator element found is passed to the per-node overload, which appends
			// its own lines to the same builder in document order.
			foreach (LineSeparatorNode lineSeparator in base.SelectElements("//LineSeparator"))
			{
				AppendLineSeparatorUserControlStartCode(lineSeparator, sb);
			}
		}

		// Adds a reload call for attribute groups that have a RecordLocked value and
		// VerifySDTOnLoad set; groups failing either test are skipped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(System.Text.StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributes in base.SelectElements(".//Attributes"))
			{
				if (attributes.RecordLocked == null)
				{
					continue;
				}
				if (!attributes.VerifySDTOnLoad)
				{
					continue;
				}
				// The line break comes before "Do", not after it, so each call starts on its own
				// line and the builder is left without a trailing newline.
				sbRefresh.AppendFormat("\r\nDo {0}", attributes.GetMethodName("UserSDTLoad"));
			}
		}

		// Builds the Refresh-time reload sequence for one grid, only when it is an SDT grid
		// without a custom load; other grids add nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(System.Text.StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GetShowGridType() != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}
			if (baseGridNode.HasCustomLoad)
			{
				return;
			}
			// The leading blank line separates this grid's block from whatever the builder already
			// holds.
			sbRefresh.AppendLine();
			// Filter values and the filter summary are emitted before the UserSDTLoad call, so in
			// the generated code they run before the grid's data is loaded.
			if (baseGridNode.HasFilters)
			{
				AppendLoadFilterValuesCode(baseGridNode, sbRefresh);
			}
			if (baseGridNode.HasFilterSummary)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
			}
			sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
			// Grid state is saved in Refresh only for stateful grids with AJAX off; with AJAX on
			// this block does not emit it.
			if (baseGridNode.HasState && !baseGridNode.EnableAJAX)
			{
				AppendSaveGridStateCode(baseGridNode, sbRefresh);
			}
			if (baseGridNode.HasAutomaticRowsPerPage)
			{
				sbRefresh.AppendLine();
				AppendAutomaticRowsPerPageCode(baseGridNode, sbRefresh);
			}
			if (baseGridNode.HasNoResultsFoundTable)
			{
				// The no-results table shows only on the first page with an empty SDT: page 1 with
				// 0 items shows it, page 2 with 0 items or page 1 with 5 items hides it.
				sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// Paging controls are updated last, after the load and every other step that depends
			// on it.
			if (baseGridNode.HasPaging)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
			}
		}

		// Gives every method definition no parameter list, whatever attribute is passed in.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Answers false for every method definition, so no user parameters are kept for any of
		// them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Wizard start code is added only when a WizardMain element exists; with none, the builder
		// is left untouched.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(System.Text.StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
			{
				AppendWizardMainStartCode(wizardMainNode, sb);
			}
		}

		// Counts WizardMain elements rather than testing for one, so callers can tell a form with
		// several wizards apart from one with a single wizard.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count;
		}

		// Returns the first WizardMain element found, or null when there is none or when the
		// element found is not a WizardMainNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			return SelectSingleElement("//WizardMain") as WizardMainNode;
		}

		// Resolves the wizard SDT variable name in a fixed order: this node's own WizardMainSDT
		// property when it is inside a wizard, otherwise the WizardSDT property of the form's
		// WizardMain node, otherwise null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
			{
				// The direct string cast requires the stored property value to be a string or
				// null.
				return (string)base.Properties["WizardMainSDT"].Value;
			}
			// GetWizardMainNode runs a fresh lookup on each call, so this branch searches twice
			// for the same element.
			if (GetWizardMainNode() != null)
			{
				return (string)GetWizardMainNode().Properties["WizardSDT"].Value;
			}
			return null;
		}
	}
}
