/*
 * Writes generated initialization source into a StringBuilder that the caller owns: grid paging
 * and action setup, multiple-selection setup, attribute and variable initialization, and
 * paging-control refresh for one grid. Each method walks this node's subtree through SelectGrids
 * or a descendant path passed to SelectElements. It then either appends lines itself or hands the
 * builder to each child node's own append method, so statements come out in the order those calls
 * return nodes. The order in which the caller invokes these methods fixes the order of the emitted
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using System.Text;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.StyleParser;
using Jalnora.SELDAZO.Common.UIPatterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.Common.Services;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.References;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Importers;
using Jalnora.Common.Properties;
using LanviRa.Utils;
using LanviRa.Resources.Images;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.GXplorer.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares by name the variables, methods, events and controls that this
	// node definition exposes to generated code, each with its visibility and a target name such
	// as K2BT_ModalWindow.OnClose.
	[NodeDefinition("WebForm", false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Supervised, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("StartPage", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// For every grid, emits a guard that sets the current page to 1 when it is empty, and then
		// the grid's own setup code. It then emits a reload flag, a standard-actions subroutine
		// call and either an action refresh or region visibility updates, with each step depending
		// on the grid's type and actions.
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// Both locals are reassigned on each pass, so no value carries from one grid into the
			// next.
			BaseGridNode.GridType_Enum gridType;
			ActionsNode actionsNode;
			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				// If CurrentPage resolves to CurrentPage_Grid, the three lines are "If
				// &CurrentPage_Grid.IsEmpty()", "&CurrentPage_Grid = 1" and "EndIf", so a page
				// already set is kept.
				sb.AppendLine("If &" + gridNode.GetPropertyValue("CurrentPage") + ".IsEmpty()");
				sb.AppendLine("&" + gridNode.GetPropertyValue("CurrentPage") + " = 1");
				sb.AppendLine("EndIf");
				// Grid-specific code is added only when the grid reports it needs it, and it sits
				// after the page guard.
				if (gridNode.NeedsInitializationCode())
					gridNode.AppendInitializationCode(sb);
				gridType = gridNode.GetGridType();
				// Only SimpleSelect and WithoutBaseTable grids get Reload forced to True here, and
				// a WithBaseTable grid gets no reload line from this method.
				if (gridType == BaseGridNode.GridType_Enum.SimpleSelect || gridType == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine("&" + gridNode.GetPropertyValue("Reload") + " = True");
				}
				// The call is emitted only when the grid has a visible standard action, and it
				// names the subroutine held in the grid's StandardActionsInitializationSubroutine
				// property.
				if (gridNode.HasVisibleStandardAction())
				{
					sb.AppendLine("Do " + gridNode.Prop("StandardActionsInitializationSubroutine"));
				}
				actionsNode = gridNode.GetChildByType<ActionsNode>();
				// The action refresh is chosen only when an ActionsNode child exists, has at least
				// one visible child, and neither the grid nor its parent is flagged as having no
				// actions. In every other case the code falls through to the standard-actions
				// branch.
				if (actionsNode != null && actionsNode.GetVisibleChildren().Count > 0 && !gridNode.ThisOrParentHasNoActions())
				{
					sb.AppendLine(string.Format("Do {0}", gridNode.Prop("RefreshGridPanelActions")));
				}
				else if (gridNode.GetStandardActionsNode() != null)
				{
					// The standard actions node must be an ActionsNode, because the cast throws
					// InvalidCastException for any other type.
					IEnumerable<IWebFormAction> enabledActions = ((ActionsNode)gridNode.GetStandardActionsNode()).GetEnabledStandardActions();
					// A null or empty set of enabled actions emits nothing, and then neither
					// branch writes any action code for this grid.
					if (enabledActions != null && enabledActions.Count() > 0)
						((ActionsNode)gridNode.GetStandardActionsNode()).AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gridNode.GetStandardActionsNode()).GetEnabledStandardActions());
				}
				// The select-all header is written only for a grid of type GridNode that is an
				// option grid and is not flagged as having no actions.
				if (gridNode is GridNode && gridNode.IsOption() && !gridNode.ThisOrParentHasNoActions())
				{
					// The ItemSelected property value is used both as the variable name and as the
					// argument passed to checkallgrid.
					string formName = (string)gridNode.GetPropertyValue("ItemSelected");
					// TitleFormat is set to 1 before Title is assigned the markup string below.
					sb.AppendLine("&" + formName + ".TitleFormat = 1");
					// The generated expression joins three literals, the middle one holding the
					// name in single quotes. For a name of Selected, the column title becomes a
					// checkbox whose onClick calls checkallgrid(event,'Selected').
					sb.AppendLine("&" + formName + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + formName + "'\" +  !');\" class=\"\" >'");
				}
			}
		}
		// Hands the shared builder to every MultipleSelection node at any depth under this node,
		// in the order SelectElements returns them.
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			foreach (MultipleSelectionNode baseNode in this.SelectElements<MultipleSelectionNode>(".//MultipleSelection"))
			{
				baseNode.AppendICode(sb);
			}
		}
		// A blank line is appended first, then each Attribute descendant writes its own
		// initialization. With no attributes, only the blank line is emitted.
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();

			foreach (AttributeNode attributeNode in this.SelectElements<AttributeNode>(".//Attribute"))
			{
				attributeNode.CodeAttributeInitialization(sb);
			}
		}

		// All Variable descendants are written before any SDTVariable descendant, whatever their
		// positions in the tree, and a blank line is emitted even when both sets are empty.
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();

			foreach (VariableNode varNode in this.SelectElements<VariableNode>(".//Variable"))
			{
				varNode.CodeVariableInitialization(sb);
			}

			foreach (SDTVariableNode sdt in this.SelectElements<SDTVariableNode>(".//SDTVariable"))
			{
				sdt.CodeSDTVariableInitialization(sb);
			}
		}

		// Emits code only for a WithBaseTable grid that has paging and row count; any other grid
		// leaves the builder unchanged.
		protected void CodeUpdatePagingControls(StringBuilder sb, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.WithBaseTable && baseGridNode.HasPagingAndRowCount())
			{
				// The counter resets are skipped when the grid has a contextual filter region, and
				// in that case only the subroutine call is written.
				if (!baseGridNode.HasContextualFilterRegion())
				{
					// The text is joined with no space before the equals sign, so a LoadCount of
					// LoadCount_Grid yields "&LoadCount_Grid= 0".
					sb.AppendLine("&" + baseGridNode.GetPropertyValue("LoadCount") + "= 0");
					sb.AppendLine("&" + baseGridNode.GetPropertyValue("HasNextPage") + "= False");
				}
				// The line break comes before the Do statement and none is added after it, so text
				// appended next continues on the same line unless the caller starts a new one.
				sb.AppendFormat("\r\nDo {0}", baseGridNode.Prop("UpdatePagingControls"));
			}
		}
	}
}
