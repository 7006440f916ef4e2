/*
 * Builds initialization source text for a web form's generated events. Each method appends
 * statements to a StringBuilder that the caller passes in, so the order of calls sets the order of
 * the emitted code. CodeGridsInitialization visits each grid from SelectGrids and emits paging
 * defaults, reload flags, action setup and a select-all header. The other methods walk descendant
 * nodes by path, or look at one given grid, and either append their statements directly or hand
 * each node to an Append…Statement helper. Most appended fragments start with "\r\n" so that each
 * one begins on a fresh line of the output.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Extensibility;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Font = System.Drawing.Font;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, MethodDef and VariableDef entry pairs a key with the name used in generated
	// code. For example, PopOverUserControlName maps to PopOver_UC, and that same name is the
	// prefix of the PopOverActivateComponent and PopOverClearComponent events
	// (PopOver_UC.ActivateComponent and PopOver_UC.ClearComponent), so renaming one side means
	// updating the others to match.
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "ContextHelpUserControl", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "PopOver_Section", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "TableConditionalConfirm", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserExtensionVisibility, "'U_RefreshPage'")]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVisibility, "'ConfirmNo'", true)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserExtensionVisibility, "'U_OpenPage'")]
	[MethodDefAttribute("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserExtensionVisibility, "'U_StartPage'")]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVisibility, "'ConfirmYes'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BVisibility, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BVisibility, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicVisibility, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserExtensionVisibility, "'U_WizardConfirm'", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "PopOver_UC", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.RestrictedControl, ControlVisibilityType_Enum.PrivateVisibility, "PopOver_WC", true)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.RuntimeOnly, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.RuntimeOnly, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.RuntimeOnly, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.PrivateVisibility, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.PrivateVisibility, "InCollection", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.RuntimeOnly, "TrnContextAtt", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.RuntimeOnly, "ServerDateVariable", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.RuntimeOnly, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.RuntimeOnly, "GridStateFilterValue", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.RuntimeOnly, "GridStateKey", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.PrivateVisibility, "GridState", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.PrivateVisibility, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.PrivateVisibility, "ActivityList", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.RuntimeOnly, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.RuntimeOnly, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.PrivateVisibility, "ConfirmationSubId", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RuntimeOnly, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.RuntimeOnly, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.PrivateVisibility, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.PrivateVisibility, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RuntimeOnly, "ControlsListItem", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.RuntimeOnly, "WizardData", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.RuntimeOnly, "ColumnTitle", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.RuntimeOnly, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.RuntimeOnly, "AttributeName", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.RuntimeOnly, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.RuntimeOnly, "CurrentColumn", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.RuntimeOnly, "GridColumn", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BVisibility, "Start")]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BVisibility, "Refresh")]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.RuntimeOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.RuntimeOnly, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.RuntimeOnly, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.RuntimeOnly, "FoundColumn", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.RuntimeOnly, "WizardStepCompleted", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.RuntimeOnly, "SavedGridView", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.RuntimeOnly, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.RuntimeOnly, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.RuntimeOnly, "WizardItemInCollection", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.RuntimeOnly, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.RuntimeOnly, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.RuntimeOnly, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Emits per-grid setup code for the form's initialization. For each grid it emits a
		// current-page default, a reload flag for grids without a base table, the standard-actions
		// subroutine call, either the action refresh call or inline region visibility updates, and
		// a select-all checkbox header when multiple selection applies. Grids are handled in the
		// order SelectGrids returns them.
		[MethodImpl(MethodImplOptions.NoInlining)] protected void CodeGridsInitialization(StringBuilder sb)
		{
			#region INI_STEP

			#region CODE_SECTION

			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				// The generated If only assigns 1 when the page variable is empty, so a page
				// number that is already set is kept and paging counts from 1.
				sb.Append("\r\nIf &" + WebPanelDesignerVariableNames.CurrentPage(baseGridNode) + ".IsEmpty()");
				sb.Append("\r\n\t&" + WebPanelDesignerVariableNames.CurrentPage(baseGridNode) + " = 1");
				sb.Append("\r\nEndIf");
				BaseGridNode.GridType_Enum gridType = baseGridNode.Type;
				// The default enum value is treated the same as WithoutBaseTable, so both get
				// Reload = True. Base-table grids get no reload flag from this method.
				if (gridType == default(BaseGridNode.GridType_Enum) || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.Append("\r\n&" + WebPanelDesignerVariableNames.Reload(baseGridNode) + " = True");
				}
				// AppendLine before the Do ensures the subroutine call starts on its own line,
				// even if the previous fragment did not end with a line break.
				if (baseGridNode.HasStandardActionsInitialization())
				{
					sb.AppendLine();
					sb.AppendLine("Do " + baseGridNode.StandardActionsInitializationSubroutine);
				}
				ActionsNode actionsNode = baseGridNode.GetChildByType<ActionsNode>();
				// Both conditions must hold for the refresh-subroutine branch: the actions child
				// has at least one standard action from SelectStandardActions, and the grid is not
				// SD-parameterized. Otherwise the else branch checks GetStandardActions. If there
				// is no ActionsNode, or it returns null, the null-conditional chain yields a null
				// count, null > 0 is false, and nothing is emitted.
				if (actionsNode != null && actionsNode.SelectStandardActions().Count<IWebFormAction>() > 0 && !baseGridNode.GetIsSDParameterized())
				{
					sb.Append("\r\nDo " + baseGridNode.RefreshGridPanelActions);
				}
				else if (baseGridNode.GetChildByType<ActionsNode>()?.GetStandardActions()?.Count<IWebFormAction>() > 0)
				{
					// Instead of calling the refresh subroutine, the visibility updates for the
					// standard actions are written inline right after the action visibility logic.
					baseGridNode.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, baseGridNode.GetChildByType<ActionsNode>().GetStandardActions());
				}
				// Only plain GridNode instances with multiple selection that are not
				// SD-parameterized get the select-all header. Other BaseGridNode kinds skip it.
				if (baseGridNode is GridNode && baseGridNode.GetHasMultipleSelection() && !baseGridNode.GetIsSDParameterized())
				{
					// TitleFormat = 1 is set before Title so that the title assigned next is the
					// checkbox markup.
					sb.Append("\r\n&" + WebPanelDesignerVariableNames.ItemSelected(baseGridNode) + ".TitleFormat = 1");
					// {0} is used twice: once as the variable whose Title is set, and once quoted
					// as the argument to checkallgrid. {1} is string.Empty, so the input is
					// emitted with class="". For a variable named Sel, the output is &Sel.Title =
					// !'<input name="allbox" type="checkbox" onClick="checkallgrid(event,' +
					// !"'Sel'" + !');" class="" >'.
					sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", WebPanelDesignerVariableNames.ItemSelected(baseGridNode), string.Empty);
				}
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}
		// Uses the ".//MultipleSelection" descendant path, so every MultipleSelection node at any
		// depth under this form gets an initialization statement, in document order. This method
		// adds no line break of its own; spacing is left to
		// AppendMultipleSelectionInitializationStatement.
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			#region INI_STEP

			#region CODE_SECTION

			// Each selected element is cast to MultipleSelectionNode by the foreach, so a node
			// matching the path but of another type would throw InvalidCastException.
			foreach (MultipleSelectionNode multipleSelectionNode in base.SelectElements(".//MultipleSelection"))
			{
				AppendMultipleSelectionInitializationStatement(multipleSelectionNode, sb);
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}
		// Emits one initialization statement per Attribute node anywhere below the form, in
		// document order. A leading blank line separates them from the preceding code. With no
		// attributes, only that blank line is written.
		[MethodImpl(MethodImplOptions.NoInlining)] protected void CodeAttributesInitialization(StringBuilder sb)
		{
			#region INI_STEP

			#region CODE_SECTION

			sb.AppendLine();
			foreach (AttributeNode attributeNode in base.SelectElements(".//Attribute"))
			{
				AppendAttributeInitializationStatement(attributeNode, sb);
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}
		// Writes the initializers for all Variable descendants first and then for all SDTVariable
		// descendants. Anything that depends on the order of these groups relies on that sequence.
		// Like CodeAttributesInitialization, it always writes one leading line break, even when
		// both lists are empty.
		[MethodImpl(MethodImplOptions.NoInlining)] protected void CodeVariablesInitialization(StringBuilder sb)
		{
			#region INI_STEP

			#region CODE_SECTION

			sb.AppendLine();
			foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
			{
				AppendVariableInitializationStatement(variableNode, sb);
			}
			// SDT variables are matched by their own element path and use a separate helper, so
			// they are not initialized by the Variable loop above.
			foreach (SDTVariableNode sdtVariableNode in base.SelectElements(".//SDTVariable"))
			{
				AppendSDTVariableInitializationStatement(sdtVariableNode, sb);
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}

		// Emits paging-control refresh code for one grid. This only happens when the grid has a
		// base table and uses a current page; any other grid gets nothing.
		[MethodImpl(MethodImplOptions.NoInlining)] protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			#region INI_STEP

			#region CODE_SECTION

			if (baseGridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.GetUseCurrentPage())
			{
				// When partial updates are off, the generated code resets the load count to 0 and
				// the next-page flag to False before calling UpdatePagingControls, so the
				// subroutine starts from a cleared state. With partial updates on, those variables
				// keep their values.
				if (!baseGridNode.GetEnablePartialUpdates())
				{
					sb.AppendLine("&" + WebPanelDesignerVariableNames.LoadCount(baseGridNode) + "= 0");
					sb.AppendLine("&" + WebPanelDesignerVariableNames.HasNextPage(baseGridNode) + "= False");
				}
				// The "\r\n" prefix makes the Do start on a new line whether or not the reset
				// lines were written.
				sb.Append("\r\nDo " + baseGridNode.UpdatePagingControls);
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}
		// Emits a single statement that rebuilds the grid's selected-items collection from its XML
		// variable with FromXml. It does this only when the grid's selection type is a
		// MultipleSelectionNode; any other selection type, or null, produces no output.
		protected void CodeUpdateMultipleSelectionVariables(StringBuilder sb, BaseGridNode baseGridNode)
		{
			#region INI_STEP

			#region CODE_SECTION

			if (baseGridNode.GetSelectionType() is MultipleSelectionNode)
			{
				// GetSelectionType is called again for each variable name, which assumes it
				// returns the same MultipleSelectionNode each time, so Items and XMLItems refer to
				// the same selection.
				sb.Append("\r\n&" + WebPanelDesignerVariableNames.Items((MultipleSelectionNode)baseGridNode.GetSelectionType()) + ".FromXml(&" + WebPanelDesignerVariableNames.XMLItems((MultipleSelectionNode)baseGridNode.GetSelectionType()) + ")");
			}
			#endregion CODE_SECTION

			#endregion INI_STEP

		}
	}
}
