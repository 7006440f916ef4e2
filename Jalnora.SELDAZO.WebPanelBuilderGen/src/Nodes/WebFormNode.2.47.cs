/*
 * Builds generated event code for a web form node by appending statements to a StringBuilder that
 * the caller passes in and reads afterwards, covering grid start-up state, multiple-selection
 * setup and per-attribute and per-variable string handling. Each method walks this node's
 * descendants, either the grids from SelectGrids or the nodes matched by a SelectElements query,
 * and writes text in the order those nodes are returned. The methods return nothing and keep no
 * state of their own, so the order in which a caller invokes them is the order their code appears
 * in the output. Lines are joined with explicit CRLF prefixes or with AppendLine.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.MenuNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Search;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormNodes.SDT.Nodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormNodes.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Tools.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridState;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Splitted;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Collections.MultipleSelection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Menu;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable 1591
	// The NodeDefinition, MethodDef, ControlDef and VariableDef attributes declare the designer
	// node and the methods, controls and variables it contributes to generation, each paired with
	// the name used in emitted code; names such as "MultipleFilterItem_{InternalName}" carry a
	// placeholder alongside the fixed text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.IsSubroutine, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Function, MethodVisibilityType_Enum.IsSubroutine, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Function, MethodVisibilityType_Enum.IsSubroutine, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsFixedEventMethod, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsFixedEventMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsFixedEventMethod, "'ConfirmYes'", true)]
	[MethodDef("Start", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsApplicationMethod, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsApplicationMethod, "Refresh", false)]
	[ControlDef("PopOverSection", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "PopOver_UC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "Section_CondConf_Dialog_Inner", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.IsComposition, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.IsComposition, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.IsComposition, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsApplicationMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.SDF, MethodVisibilityType_Enum.IsApplicationMethod, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.IsSubroutine, "'U_OpenPage'", false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "LineSeparatorUserControl", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.IsComposition, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.IsComposition, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.IsComposition, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.IsSimple, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.IsSimple, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.IsComposition, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.IsComposition, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.IsComposition, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.IsComposition, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.IsSimple, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.IsComposition, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.IsComposition, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.IsSimple, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.IsSimple, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.IsSimple, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.IsComposition, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.IsSimple, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.IsComposition, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.IsSimple, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.IsComposition, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.IsComposition, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.IsComposition, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.IsComposition, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.IsComposition, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.IsComposition, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.IsComposition, "PopOverSelectedUrl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLBlock, ControlVisibilityType_Enum.IsHidden, "TableConditionalConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.IsComposition, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.IsComposition, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.IsComposition, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.IsComposition, "ColumnTitle", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.IsComposition, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.IsComposition, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.IsComposition, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.IsComposition, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.IsComposition, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.IsComposition, "PopOverControls", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
#pragma warning restore 1591
	{
		// Writes one block per grid: WebPanel-only styling and settings visibility, a default of 1
		// for the grid's CurrentPage variable, a Reload flag for some grid types, action
		// initialization calls and, for multiple-selection grids, a select-all checkbox title.
		// With no grids nothing is appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// The settings come from the owning part, so Part must be a FormDesignerPart or this
			// cast throws InvalidCastException before any text is written.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

			foreach (BaseGridNode basegrid in this.SelectGrids())
			{
				// Styling and the grid settings panel are only emitted for the WebPanel generator;
				// every later step in the loop runs for any generator.
				if (this.WebFormGenerator == WebFormGenerators_Enum.WebPanel)
				{
					// The style value 3 is written as a literal, giving a line like "<grid
					// control>.BackColorStyle = 3".
					sb.Append(string.Format("\r\n{0}.BackColorStyle = {1}", basegrid.GetControlName("Grid"), 3));
					// The settings content table is hidden at start only for grids that have a
					// paging component.
					if (basegrid.HasAnyPagingComponent())
					{
						sb.Append("\r\n" + basegrid.GetControlName("GridSettingsContentOuterTable") + ".Visible = False");
						// The label caption is rewritten only when a settings button image is
						// configured. With label "Options" and image "cfg", the emitted line is
						// <label control>.Caption = "Options" + !" cfg".
						if (!string.IsNullOrEmpty(settings.GridSettingsButtonImage))
						{
							sb.Append($"\r\n{basegrid.GetControlName("GridSettingsLabel")}.Caption = \"{settings.GridSettingsLabel}\" + !\" {settings.GridSettingsButtonImage}\"");
						}
					}
				}

				// Emits an If block that sets CurrentPage to 1 only when it is empty, so a page
				// number already held by the variable is kept.
				sb.AppendFormat("\r\nIf &{0}.IsEmpty()", basegrid.GetVariableName("CurrentPage"));
				sb.AppendFormat("\r\n\t&{0} = 1", basegrid.GetVariableName("CurrentPage"));
				sb.Append("\r\nEndIf");

				BaseGridNode.GridType_Enum gridType = basegrid.GetGridType();
				// Only VariableRows and WithoutBaseTable grids get their Reload variable set to
				// True at start-up.
				if (gridType == BaseGridNode.GridType_Enum.VariableRows || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendFormat("\r\n&{0} = True", basegrid.GetVariableName("Reload"));
				}

				if (basegrid.HasStandardActionsInitialization())
				{
					// The leading AppendLine puts the Do call on a new line, and the AppendLine
					// call ends it, so the next text written starts on a fresh line.
					sb.AppendLine();
					sb.AppendLine("Do " + basegrid.GetMethodName("StandardActionsInitializationSubroutine"));
				}

				ActionsNode actionsNode = basegrid.GetChildByType<ActionsNode>();
				// The actions refresh call is used only when the grid has an Actions child with at
				// least one action and is not free-style. In every other case, including a missing
				// Actions child, an empty one or a free-style grid, the standard-actions branch is
				// tried instead.
				if (actionsNode != null && actionsNode.GetActions().Count() > 0 && !basegrid.IsFreeStyleGrid())
				{
					sb.Append(string.Format("\r\nDo {0}", basegrid.GetMethodName("RefreshGridPanelActions")));
				}
				else if (basegrid.StandardActions() != null)
				{
					// StandardActions() is cast to ActionsNode, so a non-null value of another
					// type throws here.
					var standardActions = ((ActionsNode)basegrid.StandardActions()).GetStandardActions();
					if (standardActions != null && standardActions.Count() > 0)
					{
						// Region visibility updates are appended only when at least one standard
						// action exists; the list is fetched again for this call rather than
						// reusing standardActions.
						basegrid.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)basegrid.StandardActions()).GetStandardActions());
					}
				}

				// Only GridNode grids can carry the select-all header; other BaseGridNode kinds
				// skip this step.
				if (basegrid is GridNode)
				{
					GridNode gridNode = (GridNode)basegrid;
					if (gridNode.IsMultipleSelection && !basegrid.IsFreeStyleGrid())
					{
						// TitleFormat 1 is written so the column title that follows holds HTML
						// markup instead of plain text.
						sb.AppendFormat("\r\n&{0}.TitleFormat = 1", basegrid.GetVariableName("ItemSelected"));
						// Placeholder {0} appears twice and {1} is string.Empty. For a variable
						// named "ItemSel" the title becomes an input named "allbox" whose onClick
						// calls checkallgrid(event,'ItemSel') with class="".
						sb.AppendFormat("\r\n&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", basegrid.GetVariableName("ItemSelected"), string.Empty);
					}
				}
			}
		}

		// Delegates to the overload taking a MultipleSelectionNode for every node matched by the
		// ".//MultipleSelection" query, in the order they are returned. A match that is not a
		// MultipleSelectionNode makes the cast throw, and no matches append nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			var nodes = this.SelectElements(".//MultipleSelection");

			foreach (BaseDesignerNode node in nodes)
			{
				this.AppendMultipleSelectionInitializationCode((MultipleSelectionNode)node, sb);
			}
		}

		// Appends a line break first, then lets ProcessStrings write the text for each node
		// matched by ".//Attribute". The line break is written even when no attributes are found.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (AttributeNode attribute in this.SelectElements(".//Attribute"))
			{
				this.ProcessStrings((AttributeNode)attribute, sb);
			}
		}

		// Appends a line break, then processes all ".//Variable" matches before any
		// ".//SDTVariable" match. Plain variables therefore always come ahead of SDT variables in
		// the output, whatever their position among the node's descendants.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			foreach (VariableNode variable in this.SelectElements(".//Variable"))
			{
				this.ProcessStrings((VariableNode)variable, sb);
			}
			foreach (SDTVariableNode variable in this.SelectElements(".//SDTVariable"))
			{
				this.ProcessStrings((SDTVariableNode)variable, sb);
			}
		}
	}
}
