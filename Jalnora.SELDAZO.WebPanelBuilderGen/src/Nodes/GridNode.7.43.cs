/*
 * Describes a grid placed on a web form and writes the grid-related parts of its generated event
 * and refresh code as text lines into a StringBuilder. The class attributes declare per-grid
 * variables, methods and controls, and the {InternalName} placeholder in each template keeps their
 * names distinct for each grid. The refresh hooks run in a fixed order: order-by sync, column
 * visibility, conditional classes, then the filters control. Aggregation totals are numbered by
 * column position. Export support uses an ExportObject and an ExportGenerator that are created
 * lazily and share one ExportObject instance.
 */
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.WareReferences;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.General;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Web;
using Artech.Genexus.Common.Parts.Web.Toolbox;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Hooks.ContextMenus;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParser;
using Jalnora.SELDAZO.WebPanelBuilderGen.ContextMenus;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exporting;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Handlers;
using Artech.Udm.Framework.Refactoring;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	// The first argument of each definition is a key, and keys such as GridTotal, SelectedOrderBy
	// and GridTotalsUC reappear below in GetVariableName, GetMethodName and GetControlName calls.
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.AllWorkingWebForm, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.AllWorkingWebForm, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.AllWorkingWebForm, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.AllWorkingWebForm, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.AllWorkingWebForm, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.AllWorkingWebForm, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AllWorkingWebFormSubroutineAndConditionsEqualsNo, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.AllWorkingWebFormAndConditionsNotEqualsNo, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.AllWorkingWebFormSubroutineAndConditionsEqualsNo, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.AllWorkingWebFormSubroutineAndConditionsEqualsNo, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "GridFiltersUC_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.AllWorkingWebForm, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.AllWorkingWebForm, "GridOrder_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Other, ControlVisibilityType_Enum.AllWorkingWebForm, "Export_{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Code, MethodVisibilityType_Enum.AllWorkingWebFormSubroutine, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Code, MethodVisibilityType_Enum.AllWorkingWebFormSubroutineAndConditionsEqualsNo, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.AllWorkingWebForm, "GridOrders_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.AllWorkingWebFormSubroutineAndConditionsEqualsNo, "{InternalName}.OnLineActivate", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject {
		// Created on first use, either by ExportHelperCode or by InitializeExportObjects;
		// whichever runs first creates the instance the other reuses.
		private ExportObject _exportObject;
		// Built over _exportObject, so the generator and ExportHelperCode work on the same export
		// object.
		private ExportGenerator _exportGenerator;

		// Returns true when row-level conditional classes exist, or when any attribute, non-hidden
		// variable or SDT variable column has a non-empty conditional class list. Variable columns
		// marked hidden are skipped. A column whose ConditionalClasses is null counts as having
		// none.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols) {
			if (HasConditionalRowClasses()) {
				return true;
			}
			foreach (BaseDesignerNode col in cols) {
				if (col is AttributeNode && (col as AttributeNode).ConditionalClasses != null && !(col as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty()) {
					return true;
				}
				if (col is VariableNode && !(col as VariableNode).IsHidden && (col as VariableNode).ConditionalClasses != null && !(col as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty()) {
					return true;
				}
				if (col is SDTVariableNode && (col as SDTVariableNode).ConditionalClasses != null && !(col as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty()) {
					return true;
				}
			}
			return false;
		}
		
		// Both the wrapper and its inner collection may be null, and either case counts as no row
		// classes.
		private bool HasConditionalRowClasses() {
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}
		
		// Emits the per-refresh lines in a fixed order. The chosen order-by value is copied into
		// SelectedOrderBy only when the order-by control is generated. The HideShowColumns
		// subroutine is called only when users may pick columns at runtime.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb) {
			if (ShouldGenerateOrderByUserControl()) {
				sb.AppendLine($"&{GetVariableName("SelectedOrderBy")} = &{GetVariableName("OrderedBy")}");
			}
			if (AllowRuntimeColumnSelection) {
				sb.AppendLine($"Do {GetMethodName("HideShowColumns")}");
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AppendGridFiltersUCInitializationCode(sb);
		}
		
		// Does nothing unless some row or cell conditional class exists. The appended code is
		// grouped by node type (attributes, then variables, SDT variables and actions) rather than
		// by column position, and each column node writes its own initialization lines.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb) {
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(gridColumns)) {
				return;
			}
			if (ShouldIncludeRowSelection()) {
				// With row selection on, the selection column header gets the selected-row theme
				// class taken from the parent form's designer settings.
				sb.AppendLine($"&{GetVariableName("ItemSelected")}.ColumnHeaderClass = ThemeClass:{((this.GetParent<WebFormPart>()).GetSettingsProperties<WebPanelDesignerSettings>()).Continous.ExtendedThemeClassSelectedName}");
			}
			foreach (AttributeNode attNode in gridColumns.GetChildrenByType<AttributeNode>()) {
				attNode.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (VariableNode varNode in gridColumns.GetChildrenByType<VariableNode>()) {
				varNode.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (SDTVariableNode sdTNode in gridColumns.GetChildrenByType<SDTVariableNode>()) {
				sdTNode.AppendConditionalClassesInitializationCode(sb);
			}
			foreach (ActionNode action in gridColumns.GetChildrenByType<ActionNode>()) {
				action.AppendConditionalClassesInitializationCode(sb);
			}
		}
		
		// Switches the selection column title to formatted text and sets it to an HTML checkbox.
		// Its onClick calls checkallgrid with the selection variable's name, because {0} is used
		// twice. The class attribute is left empty through {1}.
		internal override void GenerateCheckAllCode(StringBuilder sb) {
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}
		
		// iOffset is the 1-based column index of the next child. It starts at 2 when a
		// row-selection column takes position 1. Every child advances it, aggregated or not, so
		// ColumnIndex matches the grid position. Example: with selection on and children A (no
		// aggregation) and B (Sum), A moves iOffset from 2 to 3. B then gets ColumnIndex 3 and
		// Caption K2BT_ColumnAggregation_Sum.
		internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb) {
			int iOffset;
			if (ShouldIncludeRowSelection()) {
				iOffset = 2;
			}
			else {
				iOffset = 1;
			}
			base.AppendGridRefreshAggregationSpecificCode(sb);
			sb.AppendLine($"{GetControlName("GridTotalsUC")}.GridControlName = {GetControlName("Grid")}.InternalName");
			// Clearing first keeps repeated refreshes from piling up duplicate total entries.
			sb.AppendLine($"&{GetVariableName("GridTotals")}.Clear()");
			foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>()) {
				// Children that are not grid items, or that have no aggregation, still take up a
				// column position.
				if (!(child is IGridItem) || (child as IGridItem).IncludeAggregation == IncludeAggregation_Enum.None) {
					iOffset += 1;
					continue;
				}
				string sAggreation;
				if ((child as IGridItem).IncludeAggregation == IncludeAggregation_Enum.Sum) {
					sAggreation = "K2BT_ColumnAggregation_Sum";
				}
				else {
					sAggreation = "K2BT_ColumnAggregation_Average";
				}
				// Each total gets a fresh instance, so entries already added to the collection are
				// not overwritten.
				sb.AppendLine($"&{GetVariableName("GridTotal")} = new()");
				sb.AppendLine(string.Format("&{0}.ColumnIndex = {1}", GetVariableName("GridTotal"), iOffset));
				sb.AppendLine($"&{GetVariableName("GridTotal")}.Caption = \"{sAggreation}\"");
				sb.AppendLine($"&{GetVariableName("GridTotal")}.Value = &{(child as IGridItem).AggregationVariableName}.ToFormattedString()");
				sb.AppendLine($"&{GetVariableName("GridTotals")}.Add(&{GetVariableName("GridTotal")})");
				iOffset += 1;
			}
		}
		
		// Lazy iterator: nothing runs until enumeration. Base variables come first. The shared
		// conditional-classes variable is yielded at most once, when any attribute or variable
		// column's conditional-class variable matches the type of varPart.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
			foreach (FormVariable v in base.GetVariables(varPart)) {
				yield return v;
			}
			// Reading ExportGenerator here also creates the export objects if they do not exist
			// yet.
			ExportGenerator.GetExportVariables(varPart);
			if (GridAttributes.Any(delegate (IGridAttributeNode gridAtt) {
				VariableNode condVar = null;
				if (gridAtt.ConditionalClasses != null) {
					condVar = gridAtt.ConditionalClasses.VariableNode;
				}
				return (condVar != null && condVar.IsVariableForType(varPart));
			}) || GridVariables.Any(delegate (IGridVariableNode gridVar) {
				VariableNode condVar = null;
				if (gridVar.ConditionalClasses != null) {
					condVar = gridVar.ConditionalClasses.VariableNode;
				}
				return (condVar != null && condVar.IsVariableForType(varPart));
			})) {
				yield return FormVariable.ConditionalClassesVariable;
			}
		}
		
		// Splits the comma-separated row-class setting and trims each entry, so "Odd, Even" yields
		// "Odd" and "Even".
		public string[] GetAvailableClasses() {
			return ((((this.GetParent<WebFormPart>()).GetSettingsProperties<WebPanelDesignerSettings>()).Continous.RowClasses).Split(','))
						.Select(s => s.Trim()).ToArray<string>();
		}
		
		// Creates the export object on first read and returns the same instance afterwards.
		public IBaseReportHelper ExportHelperCode {
			get {
				if (_exportObject == null) {
					_exportObject = new ExportObject(this);
				}
				return _exportObject;
			}
		}
		
		// Export must be enabled and also supported for this form and grid type.
		public bool ShouldGenerateExport() {
			return Export && IsExportSupported();
		}
		
		// Supported only when the parent form uses the Panel generator and the grid has a base
		// table or an inferred for-each.
		public bool IsExportSupported() {
			return ((this.GetParent() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Panel 
					&& (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered));
		}
		
		// Yields the export generator as this node's only object generator when it is available.
		public IEnumerable<IObjectGenerator> GetObjectGenerators() {
			if (ExportGenerator != null) {
				yield return ExportGenerator;
			}
		}
		
		// The object is created before the generator because the generator's constructor receives
		// it.
		private void InitializeExportObjects() {
			if ((_exportObject == null)) {
				_exportObject = new ExportObject(this);
			}
			if ((_exportGenerator == null)) {
				_exportGenerator = new ExportGenerator(this, _exportObject);
			}
		}
		
		// Guarantees both export objects exist before the generator is returned.
		public ExportGenerator ExportGenerator {
			get {
				InitializeExportObjects();
				return _exportGenerator;
			}
		}
		
		// Returns false when the order option has no standard action. Otherwise it ANDs each
		// column's Orderable value with the option as integers and returns true on any nonzero
		// result. For example, Orderable 3 with option 2 gives 2, which counts. Attribute columns
		// are checked before variable columns.
		private bool HasAnyAction(OrderOption orderOption) {
			if (orderOption.GetStandardAction() == null) {
				return false;
			}
			if (GridAttributes.Any(delegate (IGridAttributeNode gridAtt) {
				int valueClass = ((int)(gridAtt.Orderable));
				valueClass = valueClass & ((int)orderOption);
				return ((valueClass > 0));
			})) {
				return true;
			}
			return GridVariables.Any(delegate (IGridVariableNode gridVar) {
				int valueClass = ((int)(gridVar.Orderable));
				valueClass = valueClass & ((int)orderOption);
				return ((valueClass > 0));
			});
		}
	}
}
