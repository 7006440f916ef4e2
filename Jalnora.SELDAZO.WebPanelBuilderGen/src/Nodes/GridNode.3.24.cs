/*
 * Emits web-panel layout markup and generated event-code lines into a StringBuilder for a grid
 * node's per-column filter sections and for its start event. The class attributes declare
 * variables, methods and user controls whose names are templated on InternalName, and the code
 * refers to them by key through GetVariableName and GetControlName. AppendColumnFilterSections
 * writes a container holding the filters user control, followed by one section per grid item that
 * has column filters. AppendGridStartEventCode extends the base start-event output with filters
 * and order-by user-control initialization, and the collection variable filled there is the one
 * handed to that user control. The private predicates inspect the child FiltersNode,
 * GridColumnsNode and OrdersNode to decide which optional features apply.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Parser;
using Jalnora.SELDAZO.CodeParser;
using Jalnora.SELDAZO.CodeParser.Method;
using Jalnora.SELDAZO.CodeParser.Method.Eventt;
using Jalnora.SELDAZO.CodeParser.Object;
using Jalnora.SELDAZO.CodeParser.Variable;
using Jalnora.SELDAZO.CodeParser.Control;
using Jalnora.SELDAZO.CodeParser.Property;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel.SourceCode;
using Jalnora.SELDAZO.CodeParser.Event;
using Jalnora.SELDAZO.CodeParser.Method.ExpressionLine;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel.Expressions;
using Jalnora.SELDAZO.Common.CodeModel.Expressions;
using Jalnora.Architecture.Language.Parser.Descriptors;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Genexus.Common.CodeParser;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.MenuBarUtilities;
using Jalnora.SELDAZO.Common.CodeModel.Statements;
using Jalnora.SELDAZO.Common.CodeModel.Expressions.Literals;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Factories;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel;
using Jalnora.SELDAZO.Common.CodeModel.Statements.Controls;
using System.Collections;
using Jalnora.SELDAZO.Common.CodeModel.Expressions.Calls;
using Jalnora.SELDAZO.ObjectDesigner.CodeModel.Expressions.ASMT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each {InternalName} placeholder keeps generated members distinct per grid, so a grid named
	// Orders would get the variable GridColumns_Orders and the control GridFiltersUC_Orders.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Internal, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Internal, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}",
		createForLevel: false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}",
		createForLevel: false)]
	[ControlDef("ExportControl", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "Export_{InternalName}",
		createForLevel: false)]
	[ControlDef("SelectColumns", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}",
		createForLevel: false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}",
		createForLevel: false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}",
		createForLevel: false)]
	[ControlDef("OrderByUC", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}",
		createForLevel: false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}",
		createForLevel: false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}",
		createForLevel: false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.K2USERCONTROL, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}",
		createForLevel: false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, IGenerateObject
	{
		// Expects a FiltersNode child whenever GridItems is non-empty, because filtersNode is
		// dereferenced for every column without a null check.
		private void AppendColumnFilterSections(System.Text.StringBuilder sb)
		{
			FiltersNode filtersNode = GetChildByType<FiltersNode>();
			Dictionary<string, object> wpb_gridfilter = new Dictionary<string, object>();

			//this code creates an html element literal id=ColumnFilterSections_{this.InternalName} and inits a userControl wpb_gridfilters and quotes the grid columns as a txt parameter
			sb.AppendLine(WebLayoutHelper.ContainerLevel2(this.GetControlName("ColumnFilterSections"), null));
			sb.AppendLine(WebLayoutHelper.OpenCell());
			// The parameter value is the variable reference with the "&" prefix, for example
			// "&GridColumns_Orders", which binds the user control to the collection built in
			// AppendGridFiltersUCInitializationCode.
			wpb_gridfilter["GridColumns"] = "&" + this.GetVariableName("GridColumns");
			sb.AppendLine(WebLayoutHelper.UserControl(this.SELDAZOPart.Model, this.GetControlName("GridFiltersUC"), "SELDAZOGridFilters", wpb_gridfilter));
			sb.AppendLine(WebLayoutHelper.CloseCell());

			// Columns with no column filters produce no cell at all, so sections are emitted only
			// for filtered columns.
			foreach (var column in GridItems)
			{
				IEnumerable<VariableNode> columnFilterSection = filtersNode.GetColumnFiltersForColumn(column);
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(columnFilterSection))
				{
					sb.AppendLine(WebLayoutHelper.OpenCell());
					// The section container id is the column's InternalName, which is the same
					// value later written to ColumnFilterSectionInternalName, letting the runtime
					// match a section to its column.
					sb.AppendLine(WebLayoutHelper.ContainerLevel2(column.InternalName, "K2BT_GridColumnFilterSection"));
					foreach (VariableNode columnFilter in columnFilterSection)
					{
						sb.AppendLine(WebLayoutHelper.OpenCell());
						GeneratorHelper.UserControl(columnFilter, sb);
						sb.AppendLine(WebLayoutHelper.CloseCell());
					}
					// CloseBlock closes the per-column container opened above, and CloseCell then
					// closes its enclosing cell; reversing the two would break the nesting.
					sb.AppendLine(WebLayoutHelper.CloseBlock());
					sb.AppendLine(WebLayoutHelper.CloseCell());
				}
			}
			// Closes the outer ColumnFilterSections container opened at the start of the method.
			sb.AppendLine(WebLayoutHelper.CloseBlock());
		}
		private bool GridContainsColumnFilters()
		{
			FiltersNode filtersNode = base.GetChildByType<FiltersNode>();
			// A grid with no FiltersNode child is treated as having no column filters.
			return filtersNode?.ContainsColumnFilters() ?? false;
		}
		private bool ContainsOverflowActionMenu()
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if(gridColumnsNode == null)
				return false;
			IEnumerable<ActionNode> columnActions = gridColumnsNode.GetChildrenByType<ActionNode>();
			// An overflow menu is needed when at least one column action is shown in some mode
			// other than "Never"; a grid with no actions yields false.
			return columnActions?.Any(a => GetActionShowAsString(a) != "Never") ?? false;
		}
		private bool ContainsActionGroups()
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if(gridColumnsNode == null)
				return false;
			IEnumerable<ActionGroupNode> actionGroups = gridColumnsNode.GetChildrenByType<ActionGroupNode>();

			// True if the columns node has at least one action group child.
			return actionGroups?.Any() ?? false;
		}

		// Returns true only when dynamic mode is on, the parent object is a WebFormNode, an
		// OrdersNode exists, and at least one order option targets an attribute that is also a
		// grid attribute or grid variable.
		internal bool ShouldGenerateOrderByUserControl()
		{
			WebPanelDesignerSettings settings = this.SELDAZOPart.GetSettingsProperties<WebPanelDesignerSettings>();
			if(settings.DynamicMode)
			{
				if(SELDAZOPart.ParentObject is WebFormNode)
				{
					OrdersNode ordersNode = this.GetChildByType<OrdersNode>();
					if(ordersNode != null)
					{
						// Grid item ids are stored as strings and parsed with Guid.Parse, which
						// throws FormatException on a malformed id; options without an
						// AttributeProperty are skipped.
						return ordersNode.GecyviLorptions().Any(or => or.AttributeProperty != null
							&& (GridAttributes.Any(ga => Guid.Parse(ga.AttributeId.Guid) == or.AttributeProperty?.AttributeDefinition.Guid)
							|| GridVariables.Any(gv => Guid.Parse(gv.VariableId.Guid) == or.AttributeProperty?.AttributeDefinition.Guid)));
					}
				}
			}
			return false;
		}

		// The base start-event code is written first, then the filters initialization, then the
		// order-by initialization, and this call order is the order the lines appear in the
		// generated event.
		internal override void AppendGridStartEventCode(StringBuilder sb)
		{
			base.AppendGridStartEventCode(sb);
			this.AppendGridFiltersUCInitializationCode(sb);
			this.AppendOrderByUCInitializationCode(sb);
		}
		private void AppendGridFiltersUCInitializationCode(StringBuilder sb)
		{
			// Nothing is emitted when the grid has no column filters, which matches the guard used
			// elsewhere for the same feature.
			if(GridContainsColumnFilters())
			{
				FiltersNode filtersNode = base.GetChildByType<FiltersNode>();

				sb.AppendLine(this.GetControlName("GridFiltersUC") + ".GridControlName = " + this.GetControlName("Grid") + ".InternalName");
				// The collection is re-created on each run of the start event, so entries from an
				// earlier run are not carried over.
				sb.AppendLine("&" + this.GetVariableName("GridColumns") + " = new()");
				int columnsCount = 0;
				// Only column, column selector and column group items are included; other grid
				// item kinds are skipped and do not take up an index.
				foreach (var column in base.GetChildByType<GridColumnsNode>().GetMandatoryChildrenByType<IGridItem>().Where(i => i is GridColumnNode || i is GridColumnSelectorNode || i is GridColumnGroupNode))
				{
					columnsCount += 1;
					// A new GridColumn value is created for each item before its fields are set
					// and it is added to the collection.
					sb.AppendLine("&" + this.GetVariableName("GridColumn") + " = new()");
					sb.AppendLine("&" + this.GetVariableName("GridColumn") + ".ColumnFilterSectionInternalName = " + column.InternalName + ".InternalName");
					// Indexes are 1-based and count only the included items, so the third matching
					// item is written as GridColumnIndex = 3.
					sb.AppendLine(string.Format("&{0}.GridColumnIndex = {1}", this.GetVariableName("GridColumn"), columnsCount));
					// The bool is concatenated directly, so the generated line ends in "True" or
					// "False", from .NET's Boolean.ToString.
					sb.AppendLine("&" + this.GetVariableName("GridColumn") + ".ContainsActiveFilter = " + filtersNode.ContainsColumnFilter(column));
					sb.AppendLine("&" + this.GetVariableName("GridColumns") + ".Add(&" + this.GetVariableName("GridColumn") + ")");
				}
			}
		}
	}
}
