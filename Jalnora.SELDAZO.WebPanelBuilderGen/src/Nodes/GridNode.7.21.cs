/*
 * Produces the generated event and subroutine code for a grid control, along with the variables it
 * needs and how it hooks into export. Refresh code runs in a fixed order: it syncs the selected
 * ordering, applies the grid configuration, sets up the column classes that conditional row and
 * cell styling relies on, and then adds the filter refresh logic. Per-row class code sends each
 * column kind to its own helper. Variable methods add grid metadata, and add the order-by variable
 * only when that control is generated. Export support, object generators and report helpers all
 * come from the ExportGenerators list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Config;
using Jalnora.SELDAZO.Common.Extensions.DataProviderBase.FixedBaseTable;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.UI.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ExtensionMethods;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model.Visitor;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UI.Factories;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.ObjectDesigner.Workbench.Parts;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.SmartDevices.Builder.ITextWriter;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PoC;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region MethodAttributes
	// These attributes register the named events, subroutines, controls and variables this grid
	// contributes. Each generated name is built by substituting the node's InternalName into the
	// template, so two grids on one panel get distinct names. Code below refers to them by the
	// first argument. For example, GetOldName("SelectedOrderBy") corresponds to the template
	// "SelectedOrderBy_{InternalName}", so a grid named Orders gets "SelectedOrderBy_Orders".
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hide, "'ToggleContentView_{InternalName}'", true)]
	#endregion

	#region ControlAttributes
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "SELDAZOSelectColumns{InternalName}", false)]
	
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ImportFromCsv", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'ImportFromCsv_{InternalName}'", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "ImportFromCsvControl_{InternalName}", false)]
	
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportToCsvEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'ExportToCsv_{InternalName}'", true)]
	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "ExportToCsv_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ExtendedGridUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "ExtendedGridUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "ExtendedGridUC_{InternalName}", false)]
	
	#endregion ControlAttributes


	#region VariableAttributes
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridMetadataColumnGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridMetadataColumnGroup_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedColumnOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "SelectedColumnOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridMetadataColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridMetadataColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridMetadataActionGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridMetadataActionGroup_{InternalName}", true)]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridMetadata", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridMetadata_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.SDT, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ObjectAndVariables, "FreezeColumnTitlesContainer_{InternalName}", false)]
	#endregion VariableAttributes


	#region NodeAttribute

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FreezeColumnTitles", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "FreezeColumnTitles_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hide, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyGridConfiguration", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectOnly, "'U_OnLineActivate({InternalName})'", true)]	
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ColumnOrderChanged", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.ObjectAndVariables, "'E_SelectColumns({InternalName})'", true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator
	{
		// Appends the per-row ColumnClass assignments that combine a row's class with each
		// column's own classes. The row-selection checkbox column is handled first. After that,
		// lines are emitted in this order: action groups, actions, attributes, plain variables and
		// SDT variables.
		void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				// The checkbox column always carries the designer's grid class. The row class is
				// added only when it is non-empty, so an empty rowClass yields a single-element
				// join with no separator.
				List<string> conditions = new List<string>();
				conditions.Add("StyleClass:" + WebPanel.GetSettingsProperties<WebPanelDesignerSettings>().GridClass);
				if(!string.IsNullOrEmpty(rowClass))
					conditions.Add(rowClass);

				// Joins the parts with a quoted space in the generated expression. With GridClass
				// "Grid" and rowClass "&RowCls", the result is: StyleClass:Grid + !" " + &RowCls
				string condStr = string.Join(" + !\" \" + ", conditions.Select(x => x));
				AppendToCode(sb, "&" + this.DoubleQuote("ItemSelected") + ".ColumnClass = " + condStr);
			}
			// Action groups and actions are read directly from the GridColumnsNode children.
			// Attributes and variables come from the GridAttributes, GridVariables and
			// GridSDTVariables collections.
			foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
				AppendConditionalClassCodeForAction(actionGroup, sb, rowClass);
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendConditionalClassCodeForAction(action, sb, rowClass);
			foreach (AttributeNode attribute in GridAttributes)
				AppendConditionalClassCodeForAttribute(attribute, sb, rowClass);
			foreach (VariableNode variable in GridVariables)
				AppendConditionalClassCodeForVariable(variable, sb, rowClass);
			foreach (SDTVariableNode variable in GridSDTVariables)
				AppendConditionalClassCodeForSDTVariable(variable, sb, rowClass);
		}

		// Returns true when the grid has non-empty conditional row classes, or when any attribute,
		// visible variable or SDT variable column has non-empty conditional classes. Action and
		// action-group columns are never checked here. It returns at the first match found.
		bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if(HasConditionalRowClasses())
				return true;

			foreach(var child in cols.AllColumns)
			{
				if(child is AttributeNode && (child as AttributeNode).ConditionalClasses != null)
				{
					if(!(child as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}

				// Hidden variables are skipped, so conditional classes on a hidden variable column
				// do not by themselves trigger the column-class initialization.
				if(child is VariableNode && !(child as VariableNode).Hidden && (child as VariableNode).ConditionalClasses != null)
				{
					if(!(child as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}

				if(child is SDTVariableNode && (child as SDTVariableNode).ConditionalClasses != null)
				{
					if(!(child as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
						return true;
				}
			}
			
			// No row classes and no qualifying column classes, so callers skip emitting
			// column-class initialization entirely.
			return false;
		}

		// Each level is null-checked in turn, so a missing ConditionalRowClasses object or a
		// missing inner collection counts the same as an empty list.
		bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null 
					&& ConditionalRowClasses.ConditionalClasses != null 
					&& !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// The order matters. SelectedOrderBy must be copied from OrderedBy, and the grid
		// configuration applied, before the class initialization and filter refresh code run
		// against the grid.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// This assignment only makes sense when the order-by control exists, because
			// GetVariables declares SelectedOrderBy under the same condition.
			if (ShouldGenerateOrderByUserControl())
				AppendToCode(sb, "&" + this.DoubleQuote("SelectedOrderBy") + " = &" + this.DoubleQuote("OrderedBy"));
			if (ShouldGenerateGridConfiguration())
				AppendToCode(sb,"Do " + GetOldName("ApplyGridConfiguration"));
			// Emits nothing unless HasConditionalRowOrCellClasses finds at least one conditional
			// class.
			AppendConditionalRowClassesInitializationCode(sb);

			AppendRefreshFiltersLogicIfNeeded(sb);
		}

		// Sets the column and header classes that the per-row conditional class code builds on.
		// The whole block is guarded by HasConditionalRowOrCellClasses, so grids without
		// conditional styling get no extra lines.
		void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridColumns))
			{
				// The checkbox column's header gets the designer grid class. This matches the
				// ColumnClass that AppendChildConditionalClassCodeForRowClass assigns to the same
				// column.
				if (ShouldIncludeRowSelection())
					AppendToCode(sb, "&" + this.DoubleQuote("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + WebPanel.GetSettingsProperties<WebPanelDesignerSettings>().GridClass);
				// Unlike the check above, these loops use the direct children of GridColumnsNode
				// rather than AllColumns. Every column kind, including actions and action groups,
				// gets a SetColumnClass call.
				foreach(AttributeNode attr in gridColumns.GetChildrenByType<AttributeNode>())
					SetColumnClass(attr, sb);
				foreach (VariableNode variable in gridColumns.GetChildrenByType<VariableNode>())
					SetColumnClass(variable, sb);
				foreach (SDTVariableNode sdtVariable in gridColumns.GetChildrenByType<SDTVariableNode>())
					SetColumnClass(sdtVariable, sb);
				foreach (ActionNode action in gridColumns.GetChildrenByType<ActionNode>())
					SetColumnClass(action, sb);
				foreach (ActionGroupNode action in gridColumns.GetChildrenByType<ActionGroupNode>())
					SetColumnClass(action, sb);
			}
		}

		// Emits the legacy check-all header. TitleFormat 1 lets the title be treated as markup,
		// and the title becomes an HTML checkbox whose onClick calls checkallgrid.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			AppendToCode(sb, string.Format("&{0}.TitleFormat = 1", this.DoubleQuote("ItemSelected")));
			// Placeholder {0} appears twice. It is both the column being assigned and the quoted
			// name passed to checkallgrid, so the script receives the same ItemSelected column
			// name. Placeholder {1} is string.Empty, so the markup ends with class="".
			AppendToCode(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.DoubleQuote("ItemSelected"), string.Empty));
		}

		// Grid metadata variables are defined entirely by GridExtensionsHelper from this node and
		// the model. Nothing is added or filtered here.
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			return Jalnora.SELDAZO.Common.Helpers.GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
		}

		// Starts from the base class's variables and only ever adds to them, so any variable
		// defined by the base survives unchanged.
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			List<FormVariable> vars = new List<FormVariable>();
			vars.AddRange(base.GetVariables(varPart));
			if (ShouldGenerateOrderByUserControl())
			{
				// Declared only when the order-by control is generated, with an alpha length of
				// Constants.SELDAZO_MaxOrdersLenght. This is the variable the refresh code
				// assigns from OrderedBy.
				vars.Add(new FormVariable(GetOldName("SelectedOrderBy"), Types.GetAlphaType(Constants.SELDAZO_MaxOrdersLenght, true), 0, 0, false, false, false, false, string.Empty));
			}
			// When the order-by control is not generated, the result is exactly the base variable
			// list.
			return vars;
		}

		// This is a lazy iterator, so the columns node is looked up only when enumeration starts.
		// The typed foreach casts each column to ICustomizableColumn, so a column that does not
		// implement it throws InvalidCastException partway through enumeration.
		public override IEnumerable<Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			IEnumerable<BaseDesignerNode> columns = this.GetChildByType<Nodes.GridColumnsNode>().AllColumns;
			foreach (Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn c in columns)
				yield return c;
		}
		#endregion

		#region IGrid Members
		
		// Resolves to the control declared above as FreezeColumnTitlesControlContainer, with
		// template "FreezeColumnTitlesContainer_{InternalName}".
		public override string FreezeGridColumnTitles
		{
			get { return this.GetOldName("FreezeColumnTitlesControlContainer"); }
		}

		// Resolves to the hidden variable declared above as FreezeColumnTitles, with template
		// "FreezeColumnTitles_{InternalName}".
		public override string FreezeGridColumnTitleVariableName
		{
			get { return this.GetOldName("FreezeColumnTitles"); }
		}

		#endregion

		#region IGenerateObject Members

		// Export is supported only when the panel's generator is WebPanel and the grid has a base
		// table or an inferred for-each without one. Any other grid type returns false even on a
		// WebPanel.
		public bool IsExportSupported()
		{
			// The root node is cast with as and then dereferenced on the next line, so the result
			// depends on the root being a WebFormNode.
			var webPanel = this.WebPanel.RootNode as Nodes.WebFormNode;
			if(webPanel.GetGenerator() != WebFormGenerators_Enum.WebPanel)
				return false;

			return this.GridType == BaseGridNode.GridType_Enum.WithBaseTable || this.GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered;
		}
		#endregion
		
		#region Generator integration

		// Flattens the objects produced by every registered export generator into one sequence, in
		// list order. An empty generator list yields an empty sequence.
		public IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetObjectGenerators()
		{
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		#endregion

		#region Export integration

		// Looks up the generator registered for the requested report type and exposes its report
		// helper.
		public Jalnora.SELDAZO.Common.IBaseReportHelper GetReportHelper(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
		{
			object g = ExportGenerators.GetGeneratorByExportAction(exportAction);
			// No generator for this export action gives null rather than an exception, so callers
			// must check for null.
			if (g == null)
				return null;
			// The as cast means a generator that is not an ImportExportGenerator leads to a
			// NullReferenceException when BaseReportHelper is read.
			return (g as ImportExportGenerator).BaseReportHelper;
		}
		#endregion
	}
}
