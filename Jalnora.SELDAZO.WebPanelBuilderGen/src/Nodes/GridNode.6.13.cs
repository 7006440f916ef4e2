/*
 * Generates the code text for a grid on a web panel, appending it to a shared StringBuilder. On
 * refresh it emits, in this order, the order-by assignment, the grid-configuration call,
 * conditional style-class initialization and the load code. Generated variable, control and method
 * names come from the class-level definitions, whose templates contain {InternalName}, and are
 * read back through GetVariableName and GetMethodName. Column code walks the GridColumnsNode
 * children and the GridAttributes, GridVariables and GridSDTVariables collections one node type at
 * a time. The node also exposes its grid-metadata variables as form variables, the columns offered
 * for runtime selection, and its export generators and report helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Services.ExtensionDescription;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Services.Data;
using Gx.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Services.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Utils.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GX;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeGenTranslatorHelpers;
using Artech.Genexus.Common.Objects.GridUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop.GX;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CustomizableElements;
using Jalnora.SELDAZO.Common.CodeParts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in every template below ties each generated name to this
	// grid, so for a grid named Orders the ExcelFileName variable template reads
	// ExcelFileName_Orders and the export event template reads 'Export_Orders'.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ExportControl", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.REFERENCED, ControlVisibilityType_Enum.PROTECTED, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PROTECTED, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.PUBLIC, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PUBLIC, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.PUBLIC, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PUBLIC, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PUBLIC, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PUBLIC, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PUBLIC, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PUBLIC, "GridOrders_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PUBLIC, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PUBLIC, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PUBLIC, "SelectedOrderBy_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Emits per-row class code. The selection checkbox column gets the designer's column class
		// plus the row class, then every column node gets its own code from
		// AppendColStringBetweenPipesCode.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// The ItemSelected column exists only when row selection is included, so its
			// ColumnClass line is emitted only then.
			if (ShouldIncludeRowSelection())
			{
				List<string> conditionalColumnClasses = new List<string>();

				conditionalColumnClasses.Add(((FormDesignerPart)this.ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClass);

				// An empty or null row class is left out, so the joined expression never ends in
				// an empty string literal.
				if (!string.IsNullOrEmpty(rowClass))
					conditionalColumnClasses.Add(rowClass);

				// Each class becomes a !"..." literal and the literals are joined with + !" " +.
				// For example, column class Col and row class Odd give !"Col" + !" " + !"Odd", so
				// the runtime value is "Col Odd".
				string conditionalColumnClassCode = string.Join(" + !\" \" + ", conditionalColumnClasses
					.Select<string, string>(i => "!\"" + i + "\"")
						.ToArray<string>());
				sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + conditionalColumnClassCode);
			}

			// Action groups and actions come from the GridColumnsNode children; attributes,
			// variables and SDT variables come from the grid collections. The emitted lines follow
			// this loop order.
			foreach (ActionGroupNode node in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
				AppendColStringBetweenPipesCode(node, sb, rowClass);

			foreach (ActionNode node in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				AppendColStringBetweenPipesCode(node, sb, rowClass);

			foreach (AttributeNode node in GridAttributes.OfType<AttributeNode>())
				AppendColStringBetweenPipesCode(node, sb, rowClass);

			foreach (VariableNode node in GridVariables.OfType<VariableNode>())
				AppendColStringBetweenPipesCode(node, sb, rowClass);

			foreach (SDTVariableNode node in GridSDTVariables.OfType<SDTVariableNode>())
				AppendColStringBetweenPipesCode(node, sb, rowClass);
		}

		// Returns true when the grid has row-level conditional classes, or when any SDT variable,
		// non-hidden variable or attribute column has a non-empty ConditionalClasses set. Action
		// and action-group columns are not checked here.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;

			foreach (BaseDesignerNode node in cols.Children)
			{
				// A null ConditionalClasses and an empty list both count as having no conditional
				// classes.
				if ((node is SDTVariableNode) && (node as SDTVariableNode).ConditionalClasses != null && !(node as SDTVariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;

				// Only this variable check skips hidden columns, so a hidden variable's classes
				// alone never trigger initialization.
				if ((node is VariableNode) && !(node as VariableNode).Hidden && (node as VariableNode).ConditionalClasses != null && !(node as VariableNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;

				if ((node is AttributeNode) && (node as AttributeNode).ConditionalClasses != null && !(node as AttributeNode).ConditionalClasses.ConditionalClasses.IsEmpty())
					return true;
			}

			return false;
		}

		// All three levels are checked for null before IsEmpty is called, so a missing
		// ConditionalRowClasses simply yields false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// Order matters here. The selected order is synced and the grid configuration is applied
		// before the class initialization and the load code, which come last.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current OrderedBy value into the order-by user control's variable,
				// but only when that control is generated.
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}

			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + GetMethodName("ApplyGridConfiguration"));
			}

			AppendConditionalRowClassesInitializationCode(sb);

			// The load code reads from DataProvider and is always emitted, even when both optional
			// steps above are skipped.
			AppendGridLoadCode(sb, DataProvider);
		}

		// Does nothing unless HasConditionalRowOrCellClasses finds conditional classes. Otherwise
		// it sets the selection column's header class and emits conditional-class code for each
		// column type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode node = GetChildByType<GridColumnsNode>();

			if (HasConditionalRowOrCellClasses(node))
			{
				if (ShouldIncludeRowSelection())
				{
					// The header class is written as StyleClass:<ColumnClass>, using the same
					// designer setting as the per-row ColumnClass code.
					sb.AppendLine("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)this.ParentPart).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClass);
				}

				// These loops read the GridColumnsNode children directly, in the order attributes,
				// variables, SDT variables, actions, action groups. Hidden variables are not
				// filtered here.
				foreach (AttributeNode node2 in node.GetChildrenByType<AttributeNode>())
				{
					AppendColConditionalClassCode(node2, sb);
				}

				foreach (VariableNode node3 in node.GetChildrenByType<VariableNode>())
				{
					AppendColConditionalClassCode(node3, sb);
				}

				foreach (SDTVariableNode node4 in node.GetChildrenByType<SDTVariableNode>())
				{
					AppendColConditionalClassCode(node4, sb);
				}

				foreach (ActionNode node6 in node.GetChildrenByType<ActionNode>())
				{
					AppendColConditionalClassCode(node6, sb);
				}

				foreach (ActionGroupNode node7 in node.GetChildrenByType<ActionGroupNode>())
				{
					AppendColConditionalClassCode(node7, sb);
				}
			}
		}

		// Turns the selection column title into raw HTML. TitleFormat = 1 comes first, and the
		// title holds a checkbox whose onClick calls checkallgrid with the ItemSelected variable
		// name as a quoted argument.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// {0} is used twice: once as the variable being set and once inside the handler
			// argument. {1} fills the checkbox's class attribute with an empty string.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return GridExtensionsHelper.DefineGridMetadataVariables(this, this.Model);
		}

		// Converts each grid-metadata variable definition into a FormVariable, carrying over name,
		// length and decimals and casting the type to eDBType. Results are produced lazily.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (VariableDefinition item in GetVariables())
			{
				yield return new FormVariable(item.Name, (eDBType)item.Type, item.Length, item.Decimals);
			}
		}

		// Yields attributes, then variables, then SDT variables, skipping any item of another type
		// in each collection. Consumers see the columns in this order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (AttributeNode item in GridAttributes.OfType<AttributeNode>())
			{
				yield return item;
			}

			foreach (VariableNode item in GridVariables.OfType<VariableNode>())
			{
				yield return item;
			}

			foreach (SDTVariableNode item in GridSDTVariables.OfType<SDTVariableNode>())
			{
				yield return item;
			}
		}

		// Reads the stored value under the FreezeColumnTitlesControlContainer key as a string.
		public override string FreezeGridColumnTitles
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{
				return GetVariableValue<string>("FreezeColumnTitlesControlContainer"); 
			}
		}

		public override string FreezeGridColumnTitleVariableName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetVariableName("FreezeColumnTitles"); }
		}

		// True only when the root form uses the GX generator and the grid is WithBaseTable or
		// WithoutBaseTableForEachInfered. Every other combination returns false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			return (this.ParentPart.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GX && (this.GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}
		// Flattens the objects generated by each export generator into one sequence, evaluated
		// lazily through SelectMany.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		// Returns null when no generator is registered for exportAction. A registered entry must
		// be an ImportExportGenerator for the cast to succeed.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			object ret = ExportGenerators[exportAction];
			return ret == null ? null : ((ImportExportGenerator)ret).BaseReportHelper;
		}

		// A null GridColumn counts as not ordered. Otherwise the column name is matched with
		// EqualsI against attribute and then variable internal names; SDT variables are not
		// searched.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsOrdered(OrderOption or)
		{
			if (or.GridColumn == null)
			{
				return false;
			}

			if (GridAttributes.Any<IGridAttributeNode>(a => or.GridColumn.EqualsI(a.InternalName)))
			{
				return true;
			}

			return GridVariables.Any<IGridVariableNode>(v => or.GridColumn.EqualsI(v.InternalName));
		}
	}
}
