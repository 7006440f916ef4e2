/*
 * Builds generated event-code text for a web form node by appending lines to a StringBuilder. It
 * covers rows-per-page setup for paged grids, line separator start code, the load and refresh
 * steps for attribute groups and SDT grids, and wizard start code. Each method finds child nodes
 * through SelectGrids, SelectElements or SelectSingleElement, then either writes the statements
 * itself or calls the child node's own Append method on the same builder. The class attributes
 * list the controls, methods and variables these generators refer to by key, each mapped to the
 * name that appears in the generated code.
 */
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", true)]

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]

	[MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]

	[MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]

	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Local, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Local, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Local, "Window", false)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Global, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Global, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Local, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Local, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Global, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Local, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Local, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Local, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Local, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Global, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Global, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Global, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Global, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Local, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Local, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Local, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Global, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Local, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Local, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Local, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Local, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Local, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Local, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Local, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Local, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Local, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Local, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Local, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Local, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Local, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Local, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Local, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Local, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Local, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Local, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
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
												IPopOverGenerator
	{
		// Only grids that have paging and allow the user to choose rows per page get code. For
		// each one it first asks K2BLoadRowsPerPage for a stored value and falls back to the
		// grid's default when nothing was loaded. For example, a DefaultRowsPerPage of 10 emits
		// "&<RowsPerPage> = 10" inside the If block.
		void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode g in SelectGrids())
			{
				if (g.HasPaging && g.RowsPerPageSelectionEnabled)
				{
					// The grid's name goes into the call as a quoted literal, after the "!"
					// prefix, so the loader is keyed by name rather than by the control.
					sb.AppendLine($"K2BLoadRowsPerPage.Call(&PgmName, !\"{g.Grid}\", &{g.RowsPerPage}, &{g.RowsPerPageLoaded})");
					sb.AppendLine($"If not &{g.RowsPerPageLoaded}");
					sb.AppendLine(string.Format("&{0} = {1}", g.RowsPerPage, g.DefaultRowsPerPage));
					sb.AppendLine("EndIf");
					// This runs after the fallback, so the grid-settings variable always starts
					// from the final value, whether it was loaded or defaulted.
					sb.AppendLine($"&{g.GridSettingsRowsPerPage} = &{g.RowsPerPage}");

					// Only grids with a base table and SDT grids get a Rows assignment. For other
					// grid types the value stays in the variables.
					if (g.GridType == BaseGridNode.GridType_Enum.WithBaseTable || g.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine($"{g.Grid}.Rows = &{g.RowsPerPage}");
					}
				}

			}
		}

		// When ShouldGenerateLineSeparatorUserControl is false, nothing is appended. Otherwise the
		// list is re-created before any separator adds its runtime code, so the separators'
		// statements fill a fresh list.
		void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (ShouldGenerateLineSeparatorUserControl())
			{
				sb.AppendLine(string.Format("&{0} = new()", LineSeparatorControlsList));
				// The "//LineSeparator" path matches separators at any depth, not only direct
				// children, and each one appends its code in the order they are selected.
				foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
				{
					lineSeparatorNode.AppendRuntimeCode(sb);
				}
			}
		}

		// For every Attributes element below this node, it emits a CRLF followed by "Do
		// <UserSDTLoad>". This happens only when the element has an SDT variable and its
		// UserSDTLoad passes IsIdentityAndNotNullAndNotEmpty. Elements that fail either check add
		// nothing.
		void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			foreach (AttributesNode attributeNodes in SelectElements(".//Attributes"))
			{
				if (attributeNodes.SDTVariable != null && attributeNodes.UserSDTLoad.IsIdentityAndNotNullAndNotEmpty())
					sbRefresh.AppendFormat("\r\nDo {0}", attributeNodes.UserSDTLoad);
			}
		}

		// Emits the refresh-time steps for one SDT grid in a fixed order: save grid state, update
		// the filter summary, call the user load routine, sort, totals, no-results visibility,
		// then paging. Grids of any other type, and SDT grids loaded only on start, return before
		// anything is written.
		void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid || baseGridNode.SDTLoadedOnlyOnStart)
				return;

			sbRefresh.AppendLine();

			if (baseGridNode.ShouldSaveGridState)
			{
				baseGridNode.AppendSaveGridStateCode(sbRefresh);
			}

			if (baseGridNode.HasFilterSummary)
			{
				sbRefresh.AppendLine($"Do {baseGridNode.UpdateFilterSummary}");
			}

			// The load routine runs after state saving and the filter summary, and before sorting
			// and totals, so those later steps act on the freshly loaded collection.
			sbRefresh.AppendLine($"Do {baseGridNode.UserSDTLoad}");

			// The built-in sort code is emitted only for orderable grids whose ordering is not
			// marked as done by the user.
			if (baseGridNode.IsOrderable && !baseGridNode.OrderedByUser)
			{
				baseGridNode.AppendSDTSortCode(sbRefresh);
			}

			if (baseGridNode.HasTotalizers)
			{
				sbRefresh.AppendLine();
				baseGridNode.AppendTotalizersCode(sbRefresh);
			}

			if (baseGridNode.HasNoResultsFoundTableName)
			{
				// The no-results table is shown only on page 1 with an empty collection. An empty
				// page 2, for example, hides it.
				sbRefresh.AppendLine($"If &{baseGridNode.CurrentPage} = 1 and &{baseGridNode.SDTVariable}.Count = 0");
				sbRefresh.AppendLine($"{baseGridNode.NoResultsFoundTableName}.Visible = True");
				sbRefresh.AppendLine("Else");
				sbRefresh.AppendLine($"{baseGridNode.NoResultsFoundTableName}.Visible = False");
				sbRefresh.AppendLine("EndIf");
			}

			// Paging controls are refreshed only when DefaultRowsPerPage is above zero. A value of
			// 0 skips the update.
			if (baseGridNode.DefaultRowsPerPage > 0)
			{
				sbRefresh.AppendLine($"Do {baseGridNode.UpdatePagingControls}");
			}
		}

		// Returns null for every method definition. KeepUserParameters below likewise returns
		// false for all of them.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Delegates to the WizardMain node when GetWizardMainNode finds one. With no wizard node,
		// nothing is appended.
		void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();

			if (wizardMainNode != null)
			{
				wizardMainNode.AppendRuntimeCode(sb);
			}
		}

		// Counts WizardMain elements anywhere in the tree, so the result can be zero or more than
		// one.
		internal int GetWizardNodesQuantity()
		{
			return SelectElements("//WizardMain").Count();
		}

		internal WizardMainNode GetWizardMainNode()
		{
			// The "as" cast yields null both when no element is found and when the selected
			// element is not a WizardMainNode, and callers treat both cases as having no wizard.
			return SelectSingleElement("//WizardMain") as WizardMainNode;
		}
	}
}
