/*
 * Builds the generated-source text for a web panel grid: it writes statements into a StringBuilder
 * that set per-column CSS classes, apply saved grid configuration and order-by state on refresh,
 * and emit a legacy "check all" header. The class attributes declare keyed methods, controls and
 * variables whose name patterns embed {InternalName}, and the GetMethodName, GetControlName and
 * GetVariableName lookups below resolve keys such as "ApplyGridConfiguration" or
 * "FreezeColumnTitles" through them. On refresh, AppendSpecificGridRefreshCode drives the
 * sequence, and the conditional-class helpers fill in per-column statements. Export support is
 * exposed through ExportGenerators, whose generators supply both the extra generated objects and
 * the report helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition is the key used by the name lookups in this class, and
	// the quoted pattern is the emitted name, so renaming a key here breaks every lookup that
	// passes the old string.
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportToCsvEvent", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", Common.CodeParseHelper.MethodType_Enum.Event, Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]

    [ControlDef("OrderByUC", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "Export_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("SelectColumns", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ObjectDesigner.Generator.ControlType_Enum.Extended, ObjectDesigner.Generator.ControlVisibilityType_Enum.Variable, "FreezeColumnTitlesContainer_{InternalName}", false)]

	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Local, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Local, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public partial class GridNode : BaseGridNode, ObjectDesigner.Interop.IVariablesGenerator, Common.IGrid, Common.IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Emits conditional-class statements for one row class: first the selection column's class
		// when row selection is on, then every action group, action, attribute, variable and SDT
		// variable column, each passed the same rowClass. Action groups and actions come from the
		// GridColumnsNode child, while the other three come from the GridAttributes, GridVariables
		// and GridSDTVariables collections.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> classes = new List<string>();
				// The settings' selection column class is always first, so it leads the combined
				// expression even when rowClass is empty.
				classes.Add(((FormDesignerPart)Form).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				// Each class becomes a quoted literal, joined by a literal space; for classes
				// "Sel" and "Odd" this yields !"Sel" + !" " + !"Odd", and with no rowClass just
				// !"Sel".
				string classExpression = string.Join(" + !\" \" + ", classes.Select(cl => "!\"" + cl + "\"").ToArray());
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnClass = " + classExpression);
			}

			foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
			{
				AppendColumnActionGroupConditionalClassCode(actionGroup, sb, rowClass);
			}
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				AppendColumnActionConditionalClassCode(action, sb, rowClass);
			}
			foreach (AttributeNode attribute in GridAttributes)
			{
				AppendColumnAttributeConditionalClassCode(attribute, sb, rowClass);
			}
			foreach (VariableNode variable in GridVariables)
			{
				AppendColumnVariableConditionalClassCode(variable, sb, rowClass);
			}
			foreach (SDTVariableNode sdtVariable in GridSDTVariables)
			{
				AppendColumnSDTVariableConditionalClassCode(sdtVariable, sb, rowClass);
			}
		}

		// Returns true on the first sign of conditional styling, checking row classes before
		// scanning only the direct children of cols. Action and action group columns are not
		// inspected, so a grid whose only conditional classes sit on actions reports false.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}

			foreach (BaseDesignerNode child in cols.Children)
			{
				AttributeNode attribute = child as AttributeNode;
				if (attribute != null && attribute.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(attribute.ConditionalCellClasses.ConditionalClasses))
				{
					return true;
				}

				VariableNode variable = child as VariableNode;
				// A variable flagged IsSDT is skipped in this branch and counts only if it also
				// passes the SDTVariableNode test below.
				if (variable != null && !variable.IsSDT && variable.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(variable.ConditionalCellClasses.ConditionalClasses))
				{
					return true;
				}

				SDTVariableNode sdtVariable = child as SDTVariableNode;
				if (sdtVariable != null && sdtVariable.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(sdtVariable.ConditionalCellClasses.ConditionalClasses))
				{
					return true;
				}
			}
			return false;
		}

		// All three levels are checked for null in turn, so a missing settings object or class
		// list reads as "no row classes" rather than failing.
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(ConditionalRowClasses.ConditionalClasses);
		}

		// Writes the grid's refresh-time statements in a fixed order: restore the selected
		// order-by from the OrderedBy variable, call the grid configuration subroutine, set up
		// conditional classes, then the hide/show-columns step; the first two are emitted only
		// when their features are generated.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine("&" + this.GetVariableName("SelectedOrderBy") + " = &" + this.GetVariableName("OrderedBy"));
			}
			if (ShouldGenerateGridConfiguration())
			{
				sb.AppendLine("Do " + this.GetMethodName("ApplyGridConfiguration"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AppendHideShowColumns(sb, HideShowColumnsMethodName);
		}

		// Emits nothing unless some row or cell conditional class exists, which keeps grids
		// without conditional styling free of these statements.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode columns = GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(columns))
			{
				return;
			}

			if (ShouldIncludeRowSelection())
			{
				// Unlike the row-class variant, the header class is written with a StyleClass:
				// prefix rather than as a quoted string expression.
				sb.AppendLine("&" + this.GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Form).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionColumnClass);
			}

			// These calls use the overloads without a rowClass, and attributes come first here,
			// whereas the row-class variant starts with action groups.
			foreach (AttributeNode attribute in columns.GetChildrenByType<AttributeNode>())
			{
				AppendColumnAttributeConditionalClassCode(attribute, sb);
			}
			foreach (VariableNode variable in columns.GetChildrenByType<VariableNode>())
			{
				AppendColumnVariableConditionalClassCode(variable, sb);
			}
			foreach (SDTVariableNode sdtVariable in columns.GetChildrenByType<SDTVariableNode>())
			{
				AppendColumnSDTVariableConditionalClassCode(sdtVariable, sb);
			}
			foreach (ActionNode action in columns.GetChildrenByType<ActionNode>())
			{
				AppendColumnActionConditionalClassCode(action, sb);
			}
			foreach (ActionGroupNode actionGroup in columns.GetChildrenByType<ActionGroupNode>())
			{
				AppendColumnActionGroupConditionalClassCode(actionGroup, sb);
			}
		}

		// Makes the selection column title a raw HTML checkbox whose click calls checkallgrid with
		// the quoted ItemSelected variable name; the {1} class slot is filled with string.Empty,
		// so the class attribute is left empty.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", this.GetVariableName("ItemSelected")));
			// {0} appears twice, once as the variable being assigned and once inside the quoted
			// script argument, so both always carry the same name.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.GetVariableName("ItemSelected"), string.Empty));
		}

		// Delegates the grid metadata variable definitions to GridExtensionsHelper, passing this
		// node and its Model.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return GridExtensionsHelper.DefineGridMetadataVariables(this, Model);
		}

		// Resolves the frozen-titles container through the "FreezeColumnTitlesControlContainer"
		// control key declared above.
		public override string FreezeGridColumnTitles
		{
			get { return this.GetControlName("FreezeColumnTitlesControlContainer"); }
		}

		// Resolves through the "FreezeColumnTitles" variable key declared above.
		public override string FreezeGridColumnTitleVariableName
		{
			get { return this.GetVariableName("FreezeColumnTitles"); }
		}

		// Export needs both the Default generator on the form's root WebFormNode and a grid type
		// of WithBaseTable or WithoutBaseTableForEachInfered; any other grid type returns false
		// even with the default generator.
		public bool IsExportSupported()
		{
			return (Form.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Default
				&& (GridType == BaseGridNode.GridType_Enum.WithBaseTable || GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered);
		}

		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the generated objects of every registered import/export generator into one
			// sequence, in list order.
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		// Yields null when no generator is registered for the requested report type, so callers
		// must check before using the helper.
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			ImportExportGenerator generator = ExportGenerators.GetGenerator(exportAction);
			if (generator == null)
			{
				return null;
			}
			return generator.BaseReportHelper;
		}
	}
}
