/*
 * Builds the initialization part of generated event code for a web form node by appending text
 * lines to a shared StringBuilder. Each method walks one kind of descendant node (grids,
 * multiple-selection elements, attributes, variables and SDT variables) and either writes lines
 * itself or lets each node append its own code. None of these methods returns anything; the only
 * shared state is the builder, so the order in which callers invoke them is the order the lines
 * come out. Grid output depends on each grid's type, pagination, actions and auto-refresh
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Services;
using Jalnora.Core;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects.Reference;
using Jalnora.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.LanviRaAssembly;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers.Preview;
using Jalnora.SELDAZO.Common.WebPanel;
using Jalnora.SELDAZO.Common.Helpers.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.VisualStudio;
using Jalnora.Architecture.Common.Objects;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the variables, controls and methods this node type contributes
	// by name. A few variable names carry an {InternalName} placeholder, while the rest are fixed
	// strings. Several VariableDef entries pass only a name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[ControlDef("ModalWindow", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Vcl, MethodVisibilityType_Enum.ExecuteHiddenPreview, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Vcl, MethodVisibilityType_Enum.ExecuteHiddenPreview, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Vcl, MethodVisibilityType_Enum.ExecuteHiddenPreview, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Vcl, MethodVisibilityType_Enum.ExecuteHiddenPreview, "'U_OpenPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Always, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Grids			
		// NoInlining keeps this method out of its callers' bodies, so it always runs as its own
		// call frame.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeGridsInitialization(StringBuilder sb)
		{
			// These locals are reassigned on every grid iteration. baseItemSelected is only set
			// inside the multiple-selection branch and is not read anywhere else.
			BaseGridNode.GridType_Enum gGridType_Grid;
			ActionsNode standardActionsNode;
			string baseItemSelected;

			((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

			// For each grid, lines are written in a fixed order: page default, sizing update,
			// reload flag, standard-actions subroutine, action refresh, then the select-all
			// header.
			foreach (BaseGridNode gWbpGridBase in this.SelectGrids())
			{
				// The emitted three-line block defaults the page number only when it is empty. For
				// example, if GetVariableName("CurrentPage") returned "GridCurrentPage", the
				// output is "If &GridCurrentPage.IsEmpty()", "&GridCurrentPage = 1", "EndIf". Any
				// page value already set is left untouched.
				sb.AppendLine("If &" + gWbpGridBase.GetVariableName("CurrentPage") + ".IsEmpty()");
				sb.AppendLine("&" + gWbpGridBase.GetVariableName("CurrentPage") + " = 1");
				sb.AppendLine("EndIf");
				// The sizing update is delegated to the grid and only requested when pagination is
				// enabled. Grids without pagination get nothing here.
				if (gWbpGridBase.PaginationEnabled)
				{
					gWbpGridBase.AppendGridAllRecordsSizingUpdateIfNecessary(sb);
				}
				gGridType_Grid = gWbpGridBase.GetGridType();
				// Only these two grid types get a Reload = True line. Every other type produces no
				// reload assignment at initialization.
				if (gGridType_Grid == BaseGridNode.GridType_Enum.WithOptionColumn || gGridType_Grid == BaseGridNode.GridType_Enum.WithoutBaseTable)
				{
					sb.AppendLine("&" + gWbpGridBase.GetVariableName("Reload") + " = True");
				}
				// When the grid reports standard actions, a call to its initialization subroutine
				// is emitted. The subroutine name comes from the grid's GetMethodName.
				if (gWbpGridBase.HasStandardActions())
				{
					sb.AppendLine("Do " + gWbpGridBase.GetMethodName("StandardActionsInitializationSubroutine"));
				}
				// The child ActionsNode is looked up by type and may be null, in which case the
				// first branch is skipped.
				standardActionsNode = gWbpGridBase.GetChildByType<ActionsNode>();
				// A refresh call for the grid's panel actions is emitted only when all three
				// conditions hold: a child ActionsNode exists, at least one of its actions is
				// enabled, and the grid does not auto-refresh. If any of these fails, control
				// falls to the standard-actions branch below. That includes the case of an
				// auto-refreshing grid that does have enabled actions.
				if (standardActionsNode != null && standardActionsNode.GetEnabledActions().Count() > 0 && !gWbpGridBase.HasToAutoRefresh())
				{
					sb.AppendLine(string.Format("Do {0}", gWbpGridBase.GetMethodName("RefreshGridPanelActions")));
				}
				else if (gWbpGridBase.GetStandardActionsNode() != null)
				{
					// The standard actions node is cast to ActionsNode, so a node of any other
					// type would throw InvalidCastException here. A null list and an empty list
					// are treated the same way below.
					IEnumerable<IWebFormAction> enabledStandardActions = ((ActionsNode)gWbpGridBase.GetStandardActionsNode()).GetEnabledStandardActions();
					if (enabledStandardActions != null && enabledStandardActions.Count() > 0)
					{
						// Region-visibility update calls are left to the grid, which receives the
						// enabled standard actions again from a fresh GetEnabledStandardActions
						// call.
						gWbpGridBase.AppendRegionVisiblityUpdatesInvokationAfterActionsVisibilityUpdate(sb, ((ActionsNode)gWbpGridBase.GetStandardActionsNode()).GetEnabledStandardActions());
					}
				}
				// The is-check limits this branch to GridNode instances; other BaseGridNode
				// subclasses never get a select-all header. Auto-refreshing grids are also
				// excluded.
				if (gWbpGridBase is GridNode && gWbpGridBase.HasMultipleSelection() && !gWbpGridBase.HasToAutoRefresh())
				{
					baseItemSelected = gWbpGridBase.GetVariableName("ItemSelected");
					// TitleFormat is set to 1 before the title text is assigned.
					sb.AppendLine("&" + baseItemSelected + ".TitleFormat = 1");
					// The generated title expression joins three literals. The first is
					// single-quoted, the second is double-quoted so that it can hold the variable
					// name inside single quotes, and the third is single-quoted again. For a
					// variable named ItemSelected, the resulting text is <input name="allbox"
					// type="checkbox" onClick="checkallgrid(event,'ItemSelected');" class="" >.
					// The checkbox therefore passes the column's variable name to checkallgrid.
					sb.AppendLine("&" + baseItemSelected + ".Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'" + baseItemSelected + "'\" +  !');\" class=\"\" >'");
				}
			}
		}
		#endregion
		#region MultipleSelection			
		// Each MultipleSelection descendant writes its own initialization code into the same
		// builder, in the order SelectElements returns them.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendMultipleSelectionInitializationCode(StringBuilder sb)
		{
			// The ".//" path selects MultipleSelection elements at any depth below this node, not
			// only direct children. The foreach cast expects every match to be a
			// MultipleSelectionNode.
			foreach (MultipleSelectionNode gWbpObjBase in this.SelectElements(".//MultipleSelection"))
			{
				gWbpObjBase.AppendInitializationCode(sb);
			}
		}
		#endregion
		#region Attributes
		// A blank line is written first, so the attribute block is always separated from earlier
		// output. This holds even when no Attribute descendants exist.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeAttributesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			// Each Attribute descendant appends its own initialization lines, so the content per
			// attribute is decided by AttributeNode.
			foreach (AttributeNode attributeNode in this.SelectElements(".//Attribute"))
			{
				attributeNode.AppendInitializationCode(sb);
			}
		}
		#endregion
		#region SDT & Variables	
		// Plain variables are written before SDT variables, with a single blank line in front of
		// both groups.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void CodeVariablesInitialization(StringBuilder sb)
		{
			sb.AppendLine();
			// Each Variable node is reached through its IVariableGenerator interface via an
			// as-cast. A node that did not implement that interface would produce null and throw
			// NullReferenceException on the call.
			foreach (VariableNode gWbpVarBase in this.SelectElements(".//Variable"))
			{
				(gWbpVarBase as IVariableGenerator).AppendInitializationCode(sb);
			}
			// SDT variables are handled in a second pass after all plain variables. The same
			// as-cast rule applies, here to ISDTVariableGenerator.
			foreach (SDTVariableNode gWbpSdtVar in this.SelectElements(".//SDTVariable"))
			{
				(gWbpSdtVar as ISDTVariableGenerator).AppendSDTInitializationCode(sb);
			}
		}
		#endregion
	}
}
