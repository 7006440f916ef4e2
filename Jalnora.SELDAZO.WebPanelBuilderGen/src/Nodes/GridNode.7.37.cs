/*
 * Generates code for a grid node in a web panel designer. The attributes above the class declare
 * the variables, events, subroutines and user controls this grid contributes.
 * AppendSpecificGridRefreshCode writes the grid's refresh code in a set order: order-by sync,
 * column show/hide, conditional class setup, then filter control setup.
 * AppendGridRefreshAggregationSpecificCode fills a totals collection for sum and average columns
 * and tracks each column's position as it goes. Export is offered only for the Java generator and
 * certain grid types, and the export helper is built on first use and then cached.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
    using System.Linq;
    using System.Text;
	using System.Windows.Forms;
    using System.Runtime.CompilerServices;
	using Artech.Common.Collections;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Genexus.Common.Parts;
	using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

    // Each name template embeds {InternalName}, which ties the generated variable, event and
    // control names to this grid instance's internal name.
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.WhenFormNotGenerated, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.WhenFormNotGenerated, "ExcelFileName_{InternalName}")]
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridTotal_{InternalName}")]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridColumns_{InternalName}")]
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridTotals_{InternalName}")]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridColumn_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormNotGenerated, "'Export_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormGenerated, "'ToggleContentView_{InternalName}'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormNotGenerated, "'E_SelectColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormNotGenerated, "OrderByUC_{InternalName}.OrderByChanged")]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "GridFiltersUC_{InternalName}")]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "GridTotalsUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "OrderByUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.WhenFormNotGenerated, "SelectedOrderBy_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridOrder_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.WhenFormNotGenerated, "Export_{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyForAnotherSubroutine, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WhenFormNotGenerated, "'E_HideShowColumns({InternalName})'")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.WhenFormNotGenerated, "GridOrders_{InternalName}")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WhenFormNotGenerated, "{InternalName}.OnLineActivate")]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		/// <summary>
		/// When row selection is included, writes a ColumnClass assignment for the selection
		/// column. It then calls AppendColumnClassCode, passing rowClass along, for combo and
		/// action columns and for the grid's attributes, variables and SDT variables, in that
		/// order.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> aditionalClasses = new List<string>();

				// The first class piece is the text form of the panel's designer settings, and
				// rowClass is added only when it is non-empty.
				aditionalClasses.Add(((ThemeClassesSettingsList)this.Part.GetSettingsProperties<WebPanelDesignerSettings>()).ToString());

				if (!String.IsNullOrEmpty(rowClass))
				{
					aditionalClasses.Add(rowClass);
				}

				// The separator puts a quoted space between the pieces in the generated
				// expression; e.g. pieces A and B become A + !" " + B.
				string value = string.Join(" + !\" \" + ", aditionalClasses.Select(x => x).ToArray());
				sb.AppendLine("&".Add(ItemSelected) + ".ColumnClass = " + value);
			}

			// Combos and actions are read from the GridColumnsNode child, while the other three
			// kinds come from the GridAttributes, GridVariables and GridSDTVariables collections.
			foreach (ComboNode child in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ComboNode>())
			{
				AppendColumnClassCode(child, sb, rowClass);
			}

			foreach (ActionNode child in base.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendColumnClassCode(child, sb, rowClass);
			}

			foreach (AttributeNode child in this.GridAttributes)
			{
				AppendColumnClassCode(child, sb, rowClass);
			}

			foreach (VariableNode child in this.GridVariables)
			{
				AppendColumnClassCode(child, sb, rowClass);
			}

			foreach (SDTVariableNode child in this.GridSDTVariables)
			{
				AppendColumnClassCode(child, sb, rowClass);
			}
		}

		/// <summary>
		/// Returns true as soon as the grid has row classes or any attribute, variable or SDT
		/// variable column has a non-empty conditional class list. Action and combo columns are not
		/// inspected here.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}

			foreach (BaseDesignerNode column in cols)
			{
				// A column whose ConditionalClasses wrapper is null counts as having no
				// conditional classes.
				if (column is AttributeNode && ((AttributeNode)column).ConditionalClasses != null && !((AttributeNode)column).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}

				if (column is VariableNode && ((VariableNode)column).ConditionalClasses != null && !((VariableNode)column).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}

				if (column is SDTVariableNode && ((SDTVariableNode)column).ConditionalClasses != null && !((SDTVariableNode)column).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True only when the wrapper exists, its inner list exists, and the list has at least one
		/// entry.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the active order into SelectedOrderBy, the variable declared for the
				// order-by control.
				sb.AppendLine("&".Add(SelectedOrderBy) + " = &".Add(OrderedBy));
			}

			if (AllowRuntimeColumnSelection)
			{
				// Runs the HideShowColumns subroutine declared above the class, but only when
				// columns can be chosen at run time.
				sb.AppendLine("Do ".Add(HideShowColumns));
			}

			AppendConditionalRowClassesInitializationCode(sb);

            this.AppendGridFiltersUCInitializationCode(sb);
        }

        /// <summary>
        /// Writes nothing unless the rows, or some attribute, variable or SDT variable column,
        /// carry conditional classes. Once that holds, it also writes class code for action
        /// columns, and it calls AppendColumnClassCode without a row class argument.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode cols = base.GetChildByType<GridColumnsNode>();

			if (!HasConditionalRowOrCellClasses(cols))
			{
				return;
			}

			if (ShouldIncludeRowSelection())
			{
				// The header class of the selection column is written only when row selection is
				// shown.
				sb.AppendLine("&".Add(ItemSelected) + ".ColumnHeaderClass = ThemeClass:".Add(((Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>()));
			}

			foreach (AttributeNode attr in cols.GetChildrenByType<AttributeNode>())
			{
				AppendColumnClassCode(attr, sb);
			}

			foreach (VariableNode var in cols.GetChildrenByType<VariableNode>())
			{
				AppendColumnClassCode(var, sb);
			}

			foreach (SDTVariableNode sdt in cols.GetChildrenByType<SDTVariableNode>())
			{
				AppendColumnClassCode(sdt, sb);
			}

			foreach (ActionNode action in cols.GetChildrenByType<ActionNode>())
			{
				AppendColumnClassCode(action, sb);
			}
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		internal override void GenerateCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine("&{0}.TitleFormat = 1".NF((string)ItemSelected));
			// Both {0} slots take ItemSelected, so the click handler receives the selection
			// column's name. {1}, the class attribute, is filled with an empty string.
			sb.AppendLine("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'".NF(ItemSelected, String.Empty));
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		internal override void AppendGridRefreshAggregationSpecificCode(System.Text.StringBuilder sb)
		{
			// The base aggregation code comes first. Then the totals control is bound to the grid
			// by name, and the totals collection is cleared before it is refilled on this refresh.
			base.AppendGridRefreshAggregationSpecificCode(sb);

            sb.AppendLine("{0}.GridControlName = {1}.InternalName".NF((string)GridTotalsUC, Grid));
            
            sb.AppendLine("&".Add(GridTotals) + ".Clear()");
			
            // Indexes start at 1. When a row selection column is shown it takes position 1, so
            // data columns start at 2.
            int columnIndex = 1;

			if (ShouldIncludeRowSelection())
			{
				columnIndex = 2;
			}
			

			foreach (BaseDesignerNode node in base.GetChildByType<GridColumnsNode>())
			{
				// Nodes that are not grid items still take a column position, so the index
				// advances for them too; e.g. with row selection, columns [non-item, Sum item]
				// give the Sum item index 3.
				if (!(node is IGridItem))
				{
					columnIndex++;
					continue;
				}

				// Only Sum and Average columns get a total entry; any other aggregation value
				// emits nothing but still advances the index.
				if (((IGridItem)node).IncludeAggregation == IncludeAggregation_Enum.Sum || ((IGridItem)node).IncludeAggregation == IncludeAggregation_Enum.Average)
				{
					// Sum is the default caption key, and it is replaced only for Average.
					string suffix = "K2BT_ColumnAggregation_Sum";

					if (((IGridItem)node).IncludeAggregation == IncludeAggregation_Enum.Average)
					{
						suffix = "K2BT_ColumnAggregation_Average";
					}

					// A new instance is created for each entry, then filled and added to the
					// collection.
					sb.AppendLine("&".Add(GridTotal) + " = new()");
					sb.AppendLine("&{0}.ColumnIndex = {1}".NF(GridTotal, columnIndex));
					sb.AppendLine("&{0}.Caption = \"{1}\"".NF(GridTotal, suffix));
					// The value is read from the column's aggregation variable, which holds the
					// column's aggregate.
					sb.AppendLine("&{0}.Value = &{1}.ToFormattedString()".NF(GridTotal, ((IGridItem)node).AggregationVariableName));
					sb.AppendLine("&".Add(GridTotals) + ".Add(&".Add(GridTotal) + ")");
				}

				columnIndex++;
			}

		}

		/// <summary>
		/// Adds nothing beyond the variables returned by the base node.
		/// </summary>
		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			return base.GetVariables(varPart);
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the settings' base-format text on commas and trims each piece; e.g. "A, B ,C"
			// becomes A, B and C.
			return ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings)this.Part.GetSettingsProperties<WebPanelDesignerSettings>()).ToBaseFormat().Split(',').Select(x => x.Trim()).ToArray();
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		public bool ShouldGenerateExport()
		{
			// Export needs both the Export property and support for the current generator and grid
			// type.
			return this.Export && this.IsExportSupported();
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			// The check reads the generator from the top node, cast to WebFormNode, and accepts
			// only WithBaseTable or WithoutBaseTableForEachInfered grids.
			return (((WebFormNode)base.GetTopNode()).WebGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Java) &&
					(this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		[MethodImplAttribute (MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Implements IGenerateObject by handing back whatever
			// GenerateObjectsToTransactionLogic yields.
			return this.GenerateObjectsToTransactionLogic();
		}

		public IBaseReportHelper ExportHelperCode
		{
			[MethodImplAttribute (MethodImplOptions.NoInlining)]
			get
			{
				// The ExportObject is created for this grid on first access, and later reads
				// return the same instance.
				if (this._exportObject == null)
				{
					this._exportObject = new ExportObject(this);
				}

				return this._exportObject;
			}
		}
	}
}
