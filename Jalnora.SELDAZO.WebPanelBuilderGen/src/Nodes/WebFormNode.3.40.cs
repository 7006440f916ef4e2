/*
 * Generates procedural source text for a web form node by appending lines to a caller-supplied
 * StringBuilder. Each helper selects child nodes (grids, line separators, attribute blocks, the
 * wizard main node) and either writes statements directly or hands the builder to that child's own
 * Append/Code method. Nothing is stored on the node between calls, so the output depends only on
 * the current node tree and the order in which callers invoke the helpers. Within each helper the
 * order of emitted lines matters, because later generated statements read variables set by earlier
 * ones.
 */
using System.Text;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Reorg;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Rules;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Entities; 
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Casing;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Helpers.Refactoring;
using Artech.Common.Helpers.Strings;
using Artech.Common.Collections;

using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner.Generator.Proc;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.Variables;

using Jalnora.SELDAZO.Common.Properties;
using Artech.Common.Helpers.ProgramPointers;
using Artech.Architecture.UI.Framework.Editor;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Content, MethodVisibilityType_Enum.UserExtendable, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Content, MethodVisibilityType_Enum.GenerateNormal, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.UserOverwritable, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Content, MethodVisibilityType_Enum.UserExtendable, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Content, ControlVisibilityType_Enum.GenerateNormal, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Content, MethodVisibilityType_Enum.GenerateNormal, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.UserOverwritable, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.UserOverwritable, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.Content, MethodVisibilityType_Enum.GenerateNormal, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Needed, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Needed, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Needed, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Needed, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Needed, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.GenerateNormal, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Needed, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Needed, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Needed, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Needed, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Needed, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Needed, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GenerateNormal, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GenerateNormal, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.GenerateNormal, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.GenerateNormal, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Needed, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GenerateNormal, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.GenerateNormal, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Needed, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GenerateNormal, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Needed, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Needed, "GridColumn", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Needed, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Needed, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Needed, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Needed, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Needed, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.Content, MethodVisibilityType_Enum.UserExtendable, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.UserOverwritable, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Content, MethodVisibilityType_Enum.UserExtendable, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Needed, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Needed, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Needed, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Needed, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Needed, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Needed, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Needed, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Needed, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Needed, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Needed, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Needed, "PopOverSelectedUrl", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
                               IVariablesGenerator,
                               IMethodsGenerator,
                               IWebFormGenerator,
                               IRulesGenerator,
                               IGetCommands,
                               INodeGetDefaultValue,
                               IAbstractWebFormGenerator,
                               ISelectWebFormGenerator,
                               INodeIsVisibleProperty,
                               ILanviRaPreview,
                               IHTMLFormProcessor,
                               IDynamicVariablesGenerator,
                               Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
                               IForm
    {
		// Writes start-up code that restores each paged grid's rows-per-page value. It takes the
		// value saved by a load call if one exists and otherwise falls back to the grid's
		// design-time RowsPerPage.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			// Grids are handled one at a time and each one gets its own independent block, so a
			// grid that is skipped leaves the others unaffected.
			foreach (BaseGridNode baseGridNode in this.SelectGrids())
			{
				// A grid needs both paging and AllowUserToChangeRowsPerPage to get any code. If
				// either is false, nothing is written for that grid.
				if (!baseGridNode.HasPaging)
				{
					continue;
				}
				if (!baseGridNode.AllowUserToChangeRowsPerPage)
				{
					continue;
				}
				// Emits a single call that passes &PgmName, the grid control name as a quoted
				// literal, and the grid's RowsPerPage and RowsPerPageLoaded variables. The
				// generated If that follows reads the loaded flag, so this call must come first.
				sb.AppendLine(string.Concat(new string[]
				{
					"K2BLoadRowsPerPage.Call(&PgmName, !\"",
					baseGridNode.GetControlName("Grid"),
					"\", &",
					baseGridNode.GetVariableName("RowsPerPage"),
					", &",
					baseGridNode.GetVariableName("RowsPerPageLoaded"),
					")"
				}));
				// When nothing was loaded, the design-time value is written in as a literal. For
				// example, a grid with RowsPerPage 20 produces "&<RowsPerPage variable> = 20"
				// inside If/EndIf.
				sb.AppendLine("If not &" + baseGridNode.GetVariableName("RowsPerPageLoaded"));
				sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetVariableName("RowsPerPage"), baseGridNode.RowsPerPage));
				sb.AppendLine("EndIf");
				// The settings variable is assigned after the If block, so it receives whichever
				// value ended up in the RowsPerPage variable, whether loaded or the default.
				sb.AppendLine("&" + baseGridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + baseGridNode.GetVariableName("RowsPerPage"));
				// Only base-table and SDT grids get the extra assignment to the control's Rows
				// property. Grids of any other GridType keep only the variable assignments above.
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					sb.AppendLine(baseGridNode.GetControlName("Grid") + ".Rows = &" + baseGridNode.GetVariableName("RowsPerPage"));
				}
			}
		}

		// Emits start code for line separator elements, but only when the form is generated as a
		// WebPanel. For any other WebFormGenerator value it writes nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (this.WebFormGenerator != WebFormGenerators_Enum.WebPanel)
			{
				return;
			}
			// Every element matched by "//LineSeparator" is cast directly to LineSeparatorNode. A
			// matched element of another type would throw InvalidCastException rather than being
			// skipped.
			foreach (BaseDesignerNode baseDesignerNode in base.SelectElements("//LineSeparator"))
			{
				LineSeparatorNode lineSeparatorNode = (LineSeparatorNode)baseDesignerNode;
				// Each separator writes its own start code into the same builder, so their blocks
				// appear in the order SelectElements returns them.
				lineSeparatorNode.AppendStartCode(sb);
			}
		}

		// Adds a call to the user SDT load routine for attribute blocks whose SDT is loaded by
		// user-defined settings. It writes into the refresh code builder supplied by the caller.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The elements come from the relative path ".//Attributes" and are cast to
			// AttributesNode. A non-matching type would throw here.
			foreach (BaseDesignerNode baseDesignerNode in base.SelectElements(".//Attributes"))
			{
				AttributesNode attributesNode = (AttributesNode)baseDesignerNode;
				// Both conditions are needed: a block with no SDTVariable, or whose
				// SDTLoadSettings are not user defined, produces no call.
				if (attributesNode.SDTVariable != null && attributesNode.SDTLoadSettings.IsUserDefined)
				{
					// The line break is written before each "Do", not after it. The last call
					// therefore ends without a newline, and whatever the caller appends next
					// continues on that same line.
					sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetMethodName("UserSDTLoad"));
				}
			}
		}

		// Writes the refresh steps for a single SDT-based grid. These are, in order: update the
		// SDT variable, update the filter summary, run the user SDT load, then handle context
		// updates, callable web panel code, empty-result visibility and paging.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Grids that are not SDTGrid, or that have a custom SDT load, get no refresh code at
			// all, not even the leading blank line.
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
			{
				return;
			}
			if (baseGridNode.HasCustomSDTLoad)
			{
				return;
			}
			// Starts the grid's block on a fresh line so it does not run into text already in
			// sbRefresh.
			sbRefresh.AppendLine();
			if (baseGridNode.IsSDTVariableDefined())
			{
				// The grid writes its own SDT variable update routine, and only when
				// IsSDTVariableDefined reports a defined variable.
				baseGridNode.CodeUpdateSDTVariableRoutine(sbRefresh);
			}
			if (baseGridNode.HasFilters)
			{
				// The filter summary update is called only for grids that have filters, and it is
				// emitted before the SDT load call.
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
			}
			// The user SDT load call is always written for grids that reach this point. The steps
			// after it operate on the collection it fills.
			sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
			// Context-aware grids get the SDT update routine only when the grid has no expression
			// references. Either condition failing skips it.
			if (BaseGridNode.IsContextAwareNode(baseGridNode) && !baseGridNode.GridHasExpressionReferences())
			{
				baseGridNode.AppendCodeUpdateSDTsRoutine(sbRefresh);
			}
			// Callable web panel grid code is separated from the previous line by a blank line and
			// written by the grid itself.
			if (baseGridNode.IsCallableWebPanelGrid())
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendCallableWebPanelGridCode(sbRefresh);
			}
			// The no-results table is shown only when the current page is 1 and the SDT collection
			// is empty. For example, page 1 with Count 0 makes it visible, while page 2 with Count
			// 0 or page 1 with Count 5 hides it. This block comes after the load call so Count
			// reflects the loaded data.
			if (baseGridNode.HasNoResultsFoundTable())
			{
				sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
				sbRefresh.AppendLine("EndIf");
			}
			// Paging controls are updated only when RowsPerPage is greater than zero. A value of 0
			// or less produces no call.
			if (baseGridNode.RowsPerPage > 0)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
			}
		}

		// Returns null for every method definition regardless of its content.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		// Returns false for every method definition regardless of its content.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Delegates start code to the wizard main node when one is found. With no WizardMain
		// element, nothing is written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = this.GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendStartCode(sb);
			}
		}

		// Counts every element matched by "//WizardMain". GetWizardMainNode returns only one of
		// them even when this count is greater than 1.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			return base.SelectElements("//WizardMain").Count;
		}

		// Uses "as", so the result is null both when no element matches and when the matched
		// element is not a WizardMainNode. Callers such as AppendWizardMainStartCode check for
		// null before using it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			return this.SelectSingleElement("//WizardMain") as WizardMainNode;
		}
	}
}
