/*
 * Turns a grid's designer settings into generated source text and into metadata for other
 * generators. Builder methods append assignment lines to a shared StringBuilder: ColumnClass
 * expressions for each row class, refresh code, and a check-all column title. The lines reference
 * variables and subroutines through the VariablesNodes and SubroutineMethodNodes lookups. Most of
 * the work walks the grid's GridColumnsNode child and visits its actions, action groups,
 * attributes, variables and SDT variables. The remaining members expose grid variables, form
 * variables, runtime-selectable columns and export generators.
 */
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in the first argument are the keys later looked up in VariablesNodes and
	// SubroutineMethodNodes, such as "SelectedOrderBy" and "ApplyGridConfiguration". Each name
	// template carries the {InternalName} placeholder.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.protected_, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.protected_, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.protected_, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "Export_{InternalName}", false)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.protected_, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.protected_, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.protected_, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.protected_, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.protected_, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.protected_, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.protected_, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.protected_, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.private_readonly, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.protected_, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.private_, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.protected_, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.protected_, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.protected_, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.private_, "ExtendedGridUC_{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		/// <summary>
		/// Appends the column class for row selection and the conditional classes of the grid columns for a specific row class.
		/// </summary>
		/// <param name="sb">The stringbuilder used for code generation</param>
		/// <param name="rowClass">The row class combined with the column class</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// With row selection on, the ItemSelected variable's column gets the GridColumnClass
			// setting plus the row class, so the selection checkbox is styled like the other cells
			// of that row.
			if (ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				list.Add((string)((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				// Each class is mapped by LayoutClassesUtils and the results are joined into one
				// concatenation expression. For mapped classes A and B the text is A + !" " + B,
				// which yields "A B". With an empty rowClass the list holds one item and no
				// separator appears.
				string strClass = string.Join(" + !\" \" + ", list.Select((string c) => LayoutClassesUtils.LayoutClassByType(c, LayoutClassTypes_Enum.Grid)).ToArray());
				sb.AppendLine("&" + VariablesNodes["ItemSelected"] + ".ColumnClass = " + strClass);
			}
			// The method expects the grid to have a GridColumnsNode child, because the result is
			// used without a check.
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			// Actions and action groups come from the column children, while attributes, variables
			// and SDT variables come from the GridAttributes, GridVariables and GridSDTVariables
			// collections. Each item gets its conditional class line for this row class, in that
			// order.
			foreach (ActionGroupNode item in gridColumnsNode.GetChildrenByType<ActionGroupNode>())
			{
				AppendConditionalClass(item, sb, rowClass);
			}
			foreach (ActionNode item2 in gridColumnsNode.GetChildrenByType<ActionNode>())
			{
				AppendConditionalClass(item2, sb, rowClass);
			}
			foreach (AttributeNode item3 in GridAttributes.OfType<AttributeNode>())
			{
				AppendConditionalClass(item3, sb, rowClass);
			}
			foreach (VariableNode item4 in GridVariables.OfType<VariableNode>())
			{
				AppendConditionalClass(item4, sb, rowClass);
			}
			foreach (SDTVariableNode item5 in GridSDTVariables.OfType<SDTVariableNode>())
			{
				AppendConditionalClass(item5, sb, rowClass);
			}
		}

		/// <summary>
		/// Checks if the grid node has conditional row or cell classes.
		/// </summary>
		/// <param name="cols">The grid columns</param>
		/// <returns>True if the grid node has conditional row or cell classes, false otherwise.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			// Row classes are checked first, and the column scan is skipped once one is found.
			if (HasConditionalRowClasses())
			{
				return true;
			}
			foreach (BaseDesignerNode child in cols.Children)
			{
				if (child is AttributeNode attributeNode && attributeNode.ConditionalClasses != null && !attributeNode.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				// Hidden variables are ignored here, but attributes and SDT variables count
				// whether or not they are hidden.
				if (child is VariableNode variableNode && !variableNode.IsHidden && variableNode.ConditionalClasses != null && !variableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (child is SDTVariableNode sDTVariableNode && sDTVariableNode.ConditionalClasses != null && !sDTVariableNode.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the grid node has conditional row classes.
		/// </summary>
		/// <returns>True if the grid node has conditional row classes, false otherwise.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			// Each level may be null, so the chain stops at the first missing one and an empty
			// list also counts as no classes.
			return base.ConditionalRowClasses != null && base.ConditionalRowClasses.ConditionalClasses != null && !base.ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		/// <summary>
		/// Appends specific grid refresh code to the StringBuilder.
		/// </summary>
		/// <param name="sb">The StringBuilder to append the code to.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// The order of the refresh code matters: the selected order is restored, then the grid
			// configuration subroutine runs, then conditional classes are set, and finally
			// ordering and filtering code for the base table is added.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + VariablesNodes["SelectedOrderBy"] + " = &" + VariablesNodes["OrderedBy"]);
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + SubroutineMethodNodes["ApplyGridConfiguration"]);
			}
			AppendConditionalRowClassesInitializationCode(sb);
			GenerateOrderByUserControlFilteringCode(this, sb, BaseTableName);
		}

		/// <summary>
		/// Appends the conditional row classes initialization code.
		/// </summary>
		/// <param name="sb">The StringBuilder object to append the code to.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			// If neither the rows nor any column has conditional classes, nothing is emitted.
			if (HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				if (ShouldIncludeRowSelection())
				{
					// The header class uses a StyleClass: literal with the raw GridColumnClass
					// setting. It is not mapped through LayoutClassesUtils as the row-level
					// ColumnClass is.
					sb.AppendLine("&" + VariablesNodes["ItemSelected"] + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridColumnClass);
				}
				// The two-argument overload is used with no row class, and the order differs from
				// the per-row method: attributes, variables, SDT variables, actions, then action
				// groups.
				foreach (AttributeNode item in gridColumnsNode.GetChildrenByType<AttributeNode>())
				{
					AppendConditionalClass(item, sb);
				}
				foreach (VariableNode item2 in gridColumnsNode.GetChildrenByType<VariableNode>())
				{
					AppendConditionalClass(item2, sb);
				}
				foreach (SDTVariableNode item3 in gridColumnsNode.GetChildrenByType<SDTVariableNode>())
				{
					AppendConditionalClass(item3, sb);
				}
				foreach (ActionNode item4 in gridColumnsNode.GetChildrenByType<ActionNode>())
				{
					AppendConditionalClass(item4, sb);
				}
				foreach (ActionGroupNode item5 in gridColumnsNode.GetChildrenByType<ActionGroupNode>())
				{
					AppendConditionalClass(item5, sb);
				}
			}
		}

		/// <summary>
		/// Generates deprecated code to check all grid rows.
		/// </summary>
		/// <param name="sb">The StringBuilder to append the generated code to.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// TitleFormat is set before Title, and the Title is HTML markup for a checkbox.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", VariablesNodes["ItemSelected"]));
			// Placeholder {0} appears twice, once as the variable name and once inside the quoted
			// argument passed to checkallgrid. Placeholder {1} is filled with string.Empty, so the
			// class attribute is empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", VariablesNodes["ItemSelected"], string.Empty));
		}

		// Returns the grid metadata variable definitions built by GridExtensionsHelper for this
		// node and model.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return GridExtensionsHelper.DefineGridMetadataVariables(this, base.Model);
		}

		// This is a lazy iterator, so the children are read only when the result is enumerated.
		// The VariablesPart argument is not used, and one form variable is produced for each child
		// that implements IFormVariableGenerator.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (IFormVariableGenerator child in GetChildrenByType<IFormVariableGenerator>())
			{
				yield return child.GetFormVariable();
			}
		}

		// Returns the columns a user can show or hide at runtime, lazily and in this order:
		// actions, action groups, attributes, variables. SDT variables are not included.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// The GridColumnsNode lookup runs only when enumeration starts, not when the method is
			// called.
			GridColumnsNode gridColumns = base.GetChildByType<GridColumnsNode>();
			foreach (ActionNode item in gridColumns.GetChildrenByType<ActionNode>())
			{
				yield return item;
			}
			foreach (ActionGroupNode item2 in gridColumns.GetChildrenByType<ActionGroupNode>())
			{
				yield return item2;
			}
			foreach (AttributeNode item3 in gridColumns.GetChildrenByType<AttributeNode>())
			{
				yield return item3;
			}
			foreach (VariableNode item4 in gridColumns.GetChildrenByType<VariableNode>())
			{
				yield return item4;
			}
		}

		// Reads the stored "FreezeColumnTitlesControlContainer" property and casts it to a string.
		public override string FreezeGridColumnTitles => (string)GetProperty("FreezeColumnTitlesControlContainer");

		// Resolves the FreezeColumnTitles variable declared above, cast to a string, so callers
		// get the generated name and not the logical one.
		public override string FreezeGridColumnTitleVariableName => (string)base.VariablesNodes["FreezeColumnTitles"];

		// Export is offered only when the form generator is UITheme and the grid has a base table
		// or an inferred for-each without one.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			// The root must be a WebFormNode, because the as cast is dereferenced directly.
			return (Part.Root as WebFormNode).Generator == WebFormGenerators_Enum.UITheme && (base.GridType == GridType_Enum.WithBaseTable || base.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		// Collects the objects to generate for export.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the generated objects of every import/export generator into one sequence,
			// in the order of ExportGenerators.List.
			return ExportGenerators.List.SelectMany((ImportExportGenerator ie) => ie.GetGeneratedObjects());
		}

		// Returns the report helper of the generator registered for the given export action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// If no generator is registered for exportAction, the method returns null instead of a
			// helper, so callers must handle null.
			ImportExportGenerator importExportGenerator = ExportGenerators[exportAction];
			if (importExportGenerator == null)
			{
				return null;
			}
			return importExportGenerator.BaseReportHelper;
		}
	}
}
