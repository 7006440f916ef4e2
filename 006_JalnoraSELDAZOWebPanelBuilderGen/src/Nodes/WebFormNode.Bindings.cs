namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Jalnora.Common.Helpers.Reflection;
	using Jalnora.Genexus.Common.Collections;
	using Jalnora.Genexus.Common.Interop;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.Common.Nodes;
	using Jalnora.SELDAZO.Common.ObjectDesigner;
	using Jalnora.SELDAZO.Common.Rules;
	using Jalnora.SELDAZO.Common.Rules.Texts;
	using Jalnora.SELDAZO.Common.Rules.Texts.Browser;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;


	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Shared, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Shared, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Shared, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Shared, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Shared, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Shared, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Shared, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Shared, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Shared, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Shared, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Shared, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Shared, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Shared, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Shared, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Shared, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Shared, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Shared, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Shared, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Shared, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Shared, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Shared, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Shared, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Shared, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Shared, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Shared, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Shared, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Shared, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Shared, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Shared, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Shared, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Shared, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		private void AppendInitializeGridRowsPerPageCode(StringBuilder sb)
		{
			foreach (BaseGridNode baseGridNode in this.SelectGrids())
			{
				// Grids without paging, or whose page size the user cannot change, get no loading
				// code at all.
				if (baseGridNode.Paging && baseGridNode.UserCanChangeRowsPerPage)
				{
					// Emits a load of this grid's saved page size, keyed by program name and grid
					// control name. RowsPerPageLoaded reports whether a saved value was found.
					sb.AppendLine("SELDAZOLoadRowsPerPage.Call(&PgmName, !\"" + baseGridNode.GetControlName("Grid") + "\", &" + baseGridNode.GetVariableName("RowsPerPage") + ", &" + baseGridNode.GetVariableName("RowsPerPageLoaded") + ")");
					sb.AppendLine("If not &" + baseGridNode.GetVariableName("RowsPerPageLoaded"));
					// Falls back to the design-time page size when nothing was saved. For example,
					// with RowsPerPage = 10 and no saved value, the generated code sets
					// &RowsPerPage = 10.
					sb.AppendLine(string.Format("&{0} = {1}", baseGridNode.GetVariableName("RowsPerPage"), baseGridNode.RowsPerPage));
					sb.AppendLine("EndIf");
					// Copies the final value into the settings variable only after the fallback,
					// so the settings variable never holds an unset page size.
					sb.AppendLine("&" + baseGridNode.GetVariableName("GridSettingsRowsPerPage") + " = &" + baseGridNode.GetVariableName("RowsPerPage"));
					// Only base-table and SDT grids get the value pushed into Grid.Rows. Other
					// grid types keep the variables but their Rows property is not set here.
					if (baseGridNode.GeneratedType == BaseGridNode.GridType_Enum.WithBaseTable || baseGridNode.GeneratedType == BaseGridNode.GridType_Enum.SDTGrid)
					{
						sb.AppendLine(baseGridNode.GetControlName("Grid") + ".Rows = &" + baseGridNode.GetVariableName("RowsPerPage"));
					}
				}
			}
		}

		private void AppendLineSeparatorUserControlStartCode(StringBuilder sb)
		{
			if (this.ShouldGenerateLineSeparatorUserControl())
			{
				// The list is recreated before any separator initialization is emitted, so the
				// per-separator code that follows always starts from an empty list.
				sb.AppendLine(string.Format("&{0} = new()", this.GetVariableName("LineSeparatorControlsList")));
				// The "//" path searches the whole design tree, not just the descendants of this
				// node.
				foreach (LineSeparatorNode lineSeparatorNode in SelectElements("//LineSeparator"))
				{
					LineSeparatorNode.AppendHTMLLineSeparatorObjectInitialization(lineSeparatorNode, sb);
				}
			}
		}

		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The ".//" path selects Attributes nodes below this node only.
			foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
			{
				// Only popup groups that have a Fetch get a reload call on refresh.
				if (attributesNode.Fetch != null && attributesNode.BelongsToPopup)
				{
					// Each call starts with its own line break and leaves the last line open,
					// unlike the AppendLine calls used elsewhere.
					sbRefresh.AppendFormat("\r\nDo {0}", attributesNode.GetMethodName("UserSDTLoad"));
				}
			}
		}

		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// Grids with a custom SDT load get no refresh code here.
			if (baseGridNode.GeneratedType == BaseGridNode.GridType_Enum.SDTGrid && !baseGridNode.CustomSDTLoad)
			{
				sbRefresh.AppendLine();
				// Filter code is emitted before the summary and the load, so both see the current
				// filter values.
				if (baseGridNode.HasFilters)
				{
					baseGridNode.AppendFiltersCode(sbRefresh);
				}
				if (baseGridNode.ShowFilterSummary)
				{
					sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdateFilterSummary"));
				}
				// The sort code is emitted after this load so it applies to the loaded items. It
				// is skipped when the user load already orders them.
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));
				if (baseGridNode.HasOrders && !baseGridNode.OrderedByUserLoad)
				{
					baseGridNode.AppendSortSDTCode(sbRefresh);
				}
				if (baseGridNode.HasSelection)
				{
					sbRefresh.AppendLine();
					baseGridNode.AppendSelectionCode(sbRefresh);
				}
				if (baseGridNode.ShowNoResultsFound)
				{
					// The no-results table is shown only when the first page is empty. An empty
					// later page keeps it hidden.
					sbRefresh.AppendLine("If &" + baseGridNode.GetVariableName("CurrentPage") + " = 1 and &" + baseGridNode.GetVariableName("SDTVariable") + ".Count = 0");
					sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = True");
					sbRefresh.AppendLine("Else");
					sbRefresh.AppendLine(baseGridNode.GetControlName("NoResultsFoundTableName") + ".Visible = False");
					sbRefresh.AppendLine("EndIf");
				}
				// A page size of zero emits no paging-control update.
				if (baseGridNode.RowsPerPage > 0)
				{
					sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UpdatePagingControls"));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			// This is null when the tree has no WizardMain node, in which case no wizard start
			// code is emitted.
			WizardMainNode nodeWitMainDefined = this.GetWizardMainNode();
			if (nodeWitMainDefined != null)
			{
				nodeWitMainDefined.AppendWizardMainStartCode(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			// This counts WizardMain nodes across the whole tree, not only under this node.
			return this.SelectElements("//WizardMain").Count();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			// This takes the first match in document order. The "as" cast yields null both when
			// there is no match and when the match is not a WizardMainNode.
			WizardMainNode result = base.SelectElements("//WizardMain").FirstOrDefault() as WizardMainNode;
			return result;
		}
	}
}
