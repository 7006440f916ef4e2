/*
 * Turns the settings of one grid node into lines of generated event code, each appended to a
 * caller's StringBuilder. These lines cover the grid refresh, the check-all header checkbox and
 * the column totals. The refresh step decides, from the grid's properties and columns, whether to
 * emit the order-by copy, the column show/hide call, the conditional class setup and the filters
 * setup, in that order. Export support is created lazily: one ExportObject is shared by the helper
 * property and the ExportGenerator, and the generator is handed out only when export is both
 * requested and supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Grid;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Messages;
using Jalnora.Common.Objects.Properties;
using Jalnora.Common.Objects.Properties.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Converters;
using Jalnora.SELDAZO.Common.Messages.MessageManagerToLocalize;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Reports;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.History;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Tools.Utils.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Lib;
using Jalnora.SELDAZO.WebPanelBuilderGen.Lib.Generator.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Lib.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using LanviRa.Utils.SourceCodeManagement.Dto;
using Attribute = Jalnora.SELDAZO.ObjectDesigner.UDM.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name template declared below contains {InternalName}.
	[ControlDef("ExportControl", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl,
		ControlVisibilityType_Enum.Manual, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Manual,
		"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Manual,
		"GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Manual,
		"GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Manual,
		"GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Manual,
		"GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Manual,
		"GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Manual,
		"GridColumn_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Manual,
		"ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Manual,
		"ExcelFileName_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Manual, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Manual, "OrderByUC_{InternalName}.OrderByChanged", true)]

	public class GridNode : BaseGridNode, IGenerateObject, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid
	{
		// Checks row-level classes first and then only the direct children of the columns node. A
		// column whose ConditionalClasses is null is treated as having none, and only attribute,
		// variable and SDT variable columns are inspected.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode c in cols.Children)
			{
				if (c is AttributeNode && (((AttributeNode)c).ConditionalClasses != null && !((AttributeNode)c).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>()))
					return true;

				if (c is VariableNode && ((VariableNode)c).ConditionalClasses != null && !((VariableNode)c).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
					return true;

				if (c is SDTVariableNode && ((SDTVariableNode)c).ConditionalClasses != null && !((SDTVariableNode)c).ConditionalClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
					return true;
			}

			return false;
		}

		// Row classes count only when the holder is non-null, its inner collection is non-null and
		// that collection has at least one entry.
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null &&
				   !ConditionalRowClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>();
		}

		// The order of the appended blocks is the order of the emitted code: the order-by copy,
		// then the column show/hide call, then the conditional class setup, then the filters
		// setup. The first two depend on flags, while the last two decide for themselves whether
		// to emit anything.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + GetPropertyValue("SelectedOrderBy") + " = &" + GetPropertyValue("OrderedBy"));
			}

			if (AllowRuntimeColumnSelection)
				sb.AppendLine("Do " + GetMethodName("HideShowColumns"));

			AppendConditionalRowClassesInitializationCode(sb);

			AppendGridFiltersUCInitializationCode(sb);
		}

		// Emits nothing at all unless some row or column conditional class exists, so the
		// selection column header class is set only in that case.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();

			if (!HasConditionalRowOrCellClasses(cols))
				return;

			if (ShouldIncludeRowSelection())
				sb.AppendLine("&" + GetPropertyValue("ItemSelected") + ".ColumnHeaderClass = ThemeClass:" + Part.GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);

			// Columns are processed grouped by node type (attributes, variables, SDT variables,
			// then actions), not in on-screen column order.
			foreach (AttributeNode item in cols.GetChildrenByType<AttributeNode>())
				AppendConditionalRowClassesCode(item, sb);

			foreach (VariableNode item in cols.GetChildrenByType<VariableNode>())
				AppendConditionalRowClassesCode(item, sb);

			foreach (SDTVariableNode item in cols.GetChildrenByType<SDTVariableNode>())
				AppendConditionalRowClassesCode(item, sb);

			foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
				AppendActionConditionalRowClassesCode(action, sb);
		}

		// TitleFormat 1 is set before the Title, which holds raw checkbox markup.
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetPropertyValue("ItemSelected")));
			// The item-selected name fills both {0} slots, and it is passed to checkallgrid inside
			// quotes. The class attribute is filled with string.Empty, so it is always rendered
			// empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetPropertyValue("ItemSelected"), string.Empty));
		}

		// Appends the shared aggregation code first, then rebuilds the totals collection from
		// scratch by clearing it before adding one entry per aggregated column.
		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
		{
			base.AppendGridRefreshAggregationSpecificCode(sb);

			sb.AppendLine(GetControlName("GridTotalsUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			sb.AppendLine("&" + GetPropertyValue("GridTotals") + ".Clear()");

			// The column index is one-based and skips the row selection column when one is
			// present.
			int columnIndex = ShouldIncludeRowSelection() ? 2 : 1;
			foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
			{
				IGridItem item = node as IGridItem;
				if (item != null && item.IncludeAggregation != IncludeAggregation_Enum.None)
				{
					// Any aggregation value other than None or Sum is emitted as an average.
					string aggregationType = item.IncludeAggregation == IncludeAggregation_Enum.Sum ? "K2BT_ColumnAggregation_Sum" : "K2BT_ColumnAggregation_Average";
					sb.AppendLine("&" + GetPropertyValue("GridTotal") + " = new()");
					sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", GetPropertyValue("GridTotal"), columnIndex));
					sb.AppendLine("&" + GetPropertyValue("GridTotal") + ".Caption = \"" + aggregationType + "\"");
					sb.AppendLine("&" + GetPropertyValue("GridTotal") + ".Value = &" + item.BindingObject.Name + ".ToFormattedString()");
					sb.AppendLine("&" + GetPropertyValue("GridTotals") + ".Add(&" + GetPropertyValue("GridTotal") + ")");
				}
				// Incremented for every child, aggregated or not, so the index keeps tracking
				// column position. For example, with row selection on and children [A without
				// aggregation, B with Sum], A is at index 2 and B is emitted with ColumnIndex 3.
				columnIndex++;
			}
		}

		// Adds no variables of its own and returns the base set unchanged.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return base.GetVariables(varPart);
		}

		// Splits the comma-separated class setting as it is. The Select is an identity projection,
		// and spaces around entries are kept.
		public string[] GetAvailableClasses()
		{
			return Part.GetSettingsProperties<WebPanelDesignerSettings>().GridCSSClasses.Split(',').Select(s => s).ToArray();
		}

		// Both are created on demand, and the generator is always built around this same export
		// object.
		private ExportObject _exportObject;
		private ExportGenerator _exportGenerator;

		// Creates the shared export object on first read and returns that same instance
		// afterwards.
		public IBaseReportHelper ExportHelperCode
		{
			get
			{
				if (_exportObject == null)
				{
					_exportObject = new ExportObject(this);
				}
				return _exportObject;
			}
		}

		// Export needs both the node's Export flag and a supported panel and grid setup.
		public bool ShouldGenerateExport()
		{
			return Export && IsExportSupported();
		}

		// Expects the root node to be a WebFormNode. Export is supported only with the Native
		// generator and with a base-table grid or a grid without a base table that infers its for
		// each.
		public bool IsExportSupported()
		{
			var webPanelNode = Part.RootNode as WebFormNode;
		    return webPanelNode.WebFormGenerator == WebFormGenerators_Enum.Native && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		// Deferred iterator: the export check runs when the sequence is enumerated, and it yields
		// the generator at most once.
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			if (ShouldGenerateExport())
				yield return ExportGenerator;
		}

		// The export object must exist before the generator, which takes it as a constructor
		// argument. This keeps a single shared instance whichever property is read first.
		private void InitializeExportObjects()
		{
			if (_exportObject == null)
			{
				_exportObject = new ExportObject(this);
			}
			if (_exportGenerator == null)
			{
				_exportGenerator = new ExportGenerator(this, _exportObject);
			}
		}

		// Reading this property always creates any missing export objects first, so it never
		// returns null.
		public ExportGenerator ExportGenerator
		{
			get
			{
				InitializeExportObjects();
				return _exportGenerator;
			}
		}
	}
}
