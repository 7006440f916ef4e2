/*
 * Generates the lines of source code that a grid node contributes to its page, and creates the
 * export helpers for that grid. During a grid refresh, AppendSpecificGridRefreshCode chains
 * several steps in a fixed order: the order-by selection, the column hide/show call, conditional
 * row and cell classes, and filter initialization. AppendGridRefreshAggregationSpecificCode builds
 * one totals entry per aggregated column. An ExportObject and an ExportGenerator are created
 * lazily and shared by ExportHelperCode, ExportGenerator and GetObjectGenerators. Each generator
 * is built around that same ExportObject, and the export object is emitted only when export is
 * both requested and supported.
 */
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.FAST.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.UI.FAST;
using Jalnora.SELDAZO.Common.CommonTypes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ExportToFile;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ExportToFile.BaseReport;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;

using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

using LanviRa.Resources;
using LanviRa.Utils;
using AttTypes = Jalnora.SELDAZO.ObjectDesigner.UI.FAST.Descriptors.AttributesTypes_Enum;

using Artech.Genexus.Common.Db;
using Artech.Genexus.Common.UI.Designer;
using Artech.Architecture.Common.Definition;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebComponents;
using static LanviRa.Utils.PromptToobox;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.Common.Helpers.DBHelper.WhereClause;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exporter.Report;
using Jalnora.SELDAZO.Common.Helpers.DBHelper.OrderByClause;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, controls and methods this node needs, each with a name
	// template containing {InternalName}. The keys passed to GetVariableName, GetControlName and
	// GetMethodName below, such as GridTotal, GridTotals, SelectedOrderBy, GridTotalsUC and
	// HideShowColumns, match these declarations.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Normal, "GridTotal_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", 
		ManagesChildrenSet = true
	)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Normal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Normal, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "ColumnFilterSections_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Normal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Normal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Normal, "GridColumns_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Normal, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Normal, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Normal, "ExcelFileName_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "Export_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.OvM, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.OvU, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OvM, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.OvM, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.OvM, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("OrderByUC", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "OrderByUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "GridFiltersUC_{InternalName}")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OvM, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.OvMU, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.PlaceHolder, ControlVisibilityType_Enum.Normal, "SELDAZOSelectColumns{InternalName}")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{

		/// <summary>
		/// Returns true if the grid has conditional row classes or any of its columns has conditional cell classes.
		/// </summary>
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			// Conditional row classes alone are enough, so the column loop is skipped when they
			// exist.
			if (HasConditionalRowClasses())
				return true;
			foreach (BaseDesignerNode child in cols.Items)
			{
				// Attribute and SDT columns count whenever their class list is non-null and
				// non-empty, but variable columns count only when they are also not hidden.
				// ActionNode children are not examined here.
				if (child is AttributeNode && ((AttributeNode)child).ConditionalClasses != null && !((AttributeNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if (child is VariableNode && !((VariableNode)child).Hidden && ((VariableNode)child).ConditionalClasses != null && !((VariableNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
				if (child is SDTVariableNode && ((SDTVariableNode)child).ConditionalClasses != null && !((SDTVariableNode)child).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
			}
			return false;
		}

		// Both the container and its inner list are checked for null before IsEmpty, so a grid
		// with no row-class settings returns false instead of throwing.
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// The order here is the order of the emitted lines in the refresh code.
		internal override void AppendSpecificGridRefreshCode(System.Text.StringBuilder sb)
		{
			// Emits an assignment that copies the OrderedBy variable into this grid's
			// SelectedOrderBy variable, but only when the order-by user control is generated.
			if (ShouldGenerateOrderByUserControl())
				AppendRawLine(sb, "&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			// Emits a "Do" call to the HideShowColumns subroutine only when runtime column
			// selection is allowed.
			if (GetAllowRuntimeColumnSelectionValue())
				AppendRawLine(sb, string.Format ("Do {0}", GetMethodName("HideShowColumns")));
			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
		}

		/// <summary>
		/// Appends the code that initializes the conditional classes of the grid rows and cells.
		/// </summary>
		void AppendConditionalRowClassesInitializationCode(System.Text.StringBuilder sb)
		{
			GridColumnsNode cols = GetChildByType<GridColumnsNode>();
			// Nothing at all is emitted unless the grid or some column has conditional classes.
			if (HasConditionalRowOrCellClasses (cols))
			{
				// When row selection is on, the selection column's header gets the default
				// selected-header theme class from the designer settings.
				if (ShouldIncludeRowSelection())
				{
					AppendRawLine(sb, string.Format("&{0}.ColumnHeaderClass = ThemeClass:{1}",
						GetVariableName("ItemSelected"),
						FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultSelectedColumnHeaderClass));
				}
				// Calls are emitted by node type in this order: attributes, then variables, then
				// SDT variables, then actions. This is not the interleaved column order.
				foreach (AttributeNode node in cols.GetChildrenByType<AttributeNode>())
					node.AppendSetConditionalClassesMethodCall(sb);
				foreach (VariableNode node in cols.GetChildrenByType<VariableNode>())
					node.AppendSetConditionalClassesMethodCall(sb);
				foreach (SDTVariableNode node in cols.GetChildrenByType<SDTVariableNode>())
					node.AppendSetConditionalClassesMethodCall(sb);
				foreach (ActionNode node in cols.GetChildrenByType<ActionNode>())
					node.AppendSetConditionalClassesMethodCall(sb);
			}
		}

		internal override void GenerateDeprecatedCheckAllCode(System.Text.StringBuilder sb)
		{
			// Sets the title format on the ItemSelected column before the title text is assigned.
			AppendRawLine(sb, string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// The ItemSelected variable name fills {0} twice: once as the target and once inside
			// the onClick argument. {1} is formatted with string.Empty, so the checkbox class
			// attribute comes out empty.
			AppendRawLine(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}

		internal override void AppendGridRefreshAggregationSpecificCode(System.Text.StringBuilder sb)
		{
			int index=0;

			base.AppendGridRefreshAggregationSpecificCode(sb);
			// Binds the totals user control to this grid's control by its internal name.
			AppendRawLine(sb, GetControlName("GridTotalsUC") + ".GridControlName = " + GetControlName("Grid") + ".InternalName");
			// The collection is cleared each time the emitted refresh code runs, so repeated
			// refreshes do not keep adding entries from earlier runs.
			AppendRawLine(sb, "&" + GetVariableName("GridTotals") + ".Clear()");
			// Column indexes start after the selection column when row selection is included. For
			// example, with selection on, the first column is index 2; otherwise it is index 1.
			if (ShouldIncludeRowSelection())
				index = 2;
			else
				index = 1;
			// Every child in Items advances the index, including non-IGridItem children and
			// columns without aggregation. For example, with selection on and columns A (none) and
			// B (Sum), B gets ColumnIndex 3.
			foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Items)
			{
				IGridItem item = child as IGridItem;

				if (item != null && item.IncludeAggregationValue != IncludeAggregation_Enum.None)
				{
					string typeName = null;
					// Sum maps to the Sum caption, and every other non-None aggregation value
					// falls through to the Average caption.
					switch (item.IncludeAggregationValue)
					{
						case IncludeAggregation_Enum.Sum:
							typeName = "K2BT_ColumnAggregation_Sum";
							break;
						default:
							typeName = "K2BT_ColumnAggregation_Average";
							break;
					}
					// A new instance is created for each aggregated column, then filled and added
					// to the collection.
					AppendRawLine(sb, "&" + GetVariableName("GridTotal") + " = new()");
					AppendRawLine(sb, string.Format("&{0}.ColumnIndex = {1}", GetVariableName("GridTotal"), index));
					AppendRawLine(sb, "&" + GetVariableName("GridTotal") + ".Caption = \"" + typeName + "\"");
					// The item is concatenated by its string form after "&", so that string is
					// used as the name of the variable whose formatted value is taken.
					AppendRawLine(sb, "&" + GetVariableName("GridTotal") + ".Value = &" + item + ".ToFormattedString()");
					AppendRawLine(sb, "&" + GetVariableName("GridTotals") + ".Add(&" + GetVariableName("GridTotal") + ")");
				}
				index++;
			}
		}

		#region IVariablesGenerator Implementation

		/// <summary>
		/// Returns the variables of the this control, in order to declare them.
		/// </summary>
		/// <param name="varPart">Variables part in which the variables must be created</param>
		/// <returns>List of variables of this control</returns>
		public override IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly what the base class returns; the grid adds no variables of its own
			// here.
			foreach (var v in base.GetVariables(varPart))
				yield return v;
		}

		/// <summary>
		/// Gets the runtime selection columns.
		/// </summary>
		protected override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// Passes the base class's selectable columns through unchanged.
			foreach (var item in base.GetRuntimeColumnSelectionColumns())
				yield return item;
		}

		#endregion

		public IBaseReportHelper ExportHelperCode
		{
			get
			{
				// Lazy creation uses the same _exportObject field as InitializeExportObjects, so
				// the helper and the generator share one instance.
				if (_exportObject == null)
					_exportObject = new ExportObject(this);
				return _exportObject;
			}
		}

		/// <summary>
		/// Returns if the export must be generated
		/// </summary>
		/// <returns>true if the export must be generated; otherwise, false.</returns>
		public bool ShouldGenerateExport()
		{
			// Export must be switched on by the Export property and also be supported by this form
			// and grid type.
			return Export && IsExportSupported();
		}

		/// <summary>
		/// Returns if the export is supported by the grid
		/// </summary>
		/// <returns></returns>
		public bool IsExportSupported()
		{

            // The double negation reduces to an equality test, so export is supported only when
            // the form generator is VWLibrary and the grid type is WithBaseTable or
            // WithoutBaseTableForEachInfered.
            return (!(base.FormDesignerPart.GetWebForm().WebFormGenerator != WebFormGenerators_Enum.VWLibrary) &&
                    (GridType == GridType_Enum.WithBaseTable ||
                    (GridType == GridType_Enum.WithoutBaseTableForEachInfered)));
		}

		public ExportGenerator ExportGenerator
        {
            get
            {
				// Initialization runs on every get, so this property does not return null unless
				// the constructors throw.
				InitializeExportObjects();
                return _exportGenerator;
            }
        }
		
		/// <summary>
		/// Initialize the ExportObject and ExportGenerator
		/// </summary>
		void InitializeExportObjects()
		{
			// The export object must exist first, because the generator's constructor receives it.
			if (_exportObject == null)
				_exportObject = new ExportObject(this);
			if (_exportGenerator == null)
				_exportGenerator = new ExportGenerator(this, _exportObject);
		}
		#region IGenerateObject Members

		/// <summary>
		/// Gets an enumerable collection of IObjectGenerator (nodes that will be generated in separate files).
		/// </summary>
		/// <returns>Nodes that will be generated in separate files</returns>
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Yields zero or one generator, depending on whether export is enabled and supported.
			if (ShouldGenerateExport())
			{
				InitializeExportObjects();
				yield return _exportGenerator;
			}
		}

		#endregion
	}
}
