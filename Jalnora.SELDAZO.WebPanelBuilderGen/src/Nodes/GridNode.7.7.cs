/*
 * Generates source text for a grid on a web panel and describes the variables, controls and
 * objects that grid needs. Each Append method writes generated statements into a shared
 * StringBuilder through AppendLine. Generated names come from GetVariableName, GetMethodName and
 * GetControlName, matching the {InternalName} templates declared on the class. On refresh,
 * AppendSpecificGridRefreshCode emits the order-by assignment, then the grid configuration call,
 * then conditional class initialization, then the runtime column refresh. The remaining members
 * answer designer and generator queries: form variables by navigation type, columns the user may
 * pick at runtime, export support, export-generated objects and report helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the node under "Grid" and declare name templates for the generated
	// methods, subroutines, controls and variables. Every template embeds {InternalName}, so a
	// grid named Orders gets names such as GridMetadata_Orders or 'Export_Orders'.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof( LanviRa.Resources.Icons )
		, InternalNameVisible = true
		, InternalNameDescription = "Name"
		, CaptionProperties = "InternalName"
		, ManagesChildrenSet = true
	)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.OnlyName, "'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "SELDAZOSelectColumns{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Full, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExtendedGridUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "ExtendedGridUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportToCsvControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "ExportToCsv_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ImportFromCsvCtl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "ImportFromCsvControl_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "ExtendedGridUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "Export_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyGridConfiguration", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ImportFromCsv", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'ImportFromCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportToCsvEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'ExportToCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ColumnOrderChanged", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ApplyFreezeColumnTitles", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.MethodAndEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.RefName, "'E_SelectColumns({InternalName})'", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedColumnOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "SelectedColumnOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataActionGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridMetadataActionGroup_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumnGroup", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridMetadataColumnGroup_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadataColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridMetadataColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("FreezeColumnTitlesControlContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Button, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyName, "FreezeColumnTitlesContainer_{InternalName}", false)]

	//OrderByClause Properties
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "SelectedOrderBy_{InternalName}", true)]

	//Metadata Values
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridMetadata", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "GridMetadata_{InternalName}", true)]

	//Freezed Titles
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("FreezeColumnTitles", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "FreezeColumnTitles_{InternalName}", true)]

	//Export to excel filename
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.RefName, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.Common.IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		#region private methods

		// Emits one class assignment per grid column for the current row. The selection column
		// comes first, when row selection is on. It is followed by action groups, standalone
		// actions, attribute columns, variable columns and SDT variable columns, in that order.
		// rowClass may be null or empty; in that case only the column's own classes are used.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				// Holds the selection column class from the designer settings plus the row class,
				// when one is given. The two are later joined into a single generated expression.
				List<string> rowClasses = new List<string>();

				rowClasses.Add(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridSelectionColumnClass);

				if (!string.IsNullOrEmpty(rowClass))
				{
					rowClasses.Add(rowClass);
				}

				// The separator makes the generated code concatenate the classes with a space
				// literal between them. With settings class A and rowClass B the result is A + !"
				// " + B. With no rowClass there is nothing to join, so the result is just A.
				string classesArray = string.Join(" + !\" \" + ", (from r in rowClasses
					select r).ToArray<string>());

				AppendLine(sb, "&" + GetVariableName("ItemSelected") + ".ColumnClass = " + classesArray);
			}

			// Action groups and standalone actions are both read from the GridColumnsNode child,
			// groups first.
			IEnumerable<ActionGroupNode> actions = GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>();
			foreach (var action in actions)
			{
				AppendActionGroupCodeForRowClass(action, sb, rowClass);
			}

			IEnumerable<ActionNode> actionsInGroup = GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>();
			foreach (var action in actionsInGroup)
			{
				AppendActionCodeForRowClass(action, sb, rowClass);
			}

			// OfType keeps only elements of the given node type and drops nulls, so other kinds of
			// entries in these collections are ignored here.
			foreach (var att in GridAttributes.OfType<AttributeNode>())
			{
				AppendAttributeCodeForRowClass(att, sb, rowClass);
			}

			foreach (var variable in GridVariables.OfType<VariableNode>())
			{
				AppendVariableCodeForRowClass(variable, sb, rowClass);
			}

			foreach (var sdtVar in GridSDTVariables.OfType<SDTVariableNode>())
			{
				AppendSDTVariableCodeForRowClass(sdtVar, sb, rowClass);
			}
		}

		// Answers whether any conditional class code has to be generated at all. It returns true
		// as soon as row-level classes exist or a column has a non-empty conditional class list.
		// Attribute and SDT variable columns count even when hidden. Variable columns count only
		// when they are not hidden. A column whose ConditionalClasses is null is skipped.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}

			foreach (var col in cols.Children)
			{
				if (col is AttributeNode && ((AttributeNode)col).ConditionalClasses != null && !((AttributeNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (col is VariableNode && !((VariableNode)col).IsHidden && ((VariableNode)col).ConditionalClasses != null && !((VariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				if (col is SDTVariableNode && ((SDTVariableNode)col).ConditionalClasses != null && !((SDTVariableNode)col).ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}
			return false;
		}

		// Each level, the holder and its inner list, is checked for null before emptiness, so an
		// unset property reads as "no row classes".
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}
		#endregion

		#region internal methods

		// Writes grid refresh statements in a fixed order. When the order-by user control is
		// generated, SelectedOrderBy is first assigned from OrderedBy. Next comes the grid
		// configuration subroutine call, when enabled. Conditional class initialization and the
		// runtime column refresh are always appended, though the initialization step may emit
		// nothing.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				AppendLine(sb, "&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy"));
			}

			if (ShouldGenerateGridConfiguration())
			{
				AppendLine(sb, "Do " + GetMethodName("ApplyGridConfiguration"));
			}

			AppendConditionalRowClassesInitializationCode(sb);

			AppendRuntimeColumnsRefreshCode(sb, RuntimeColumnSelection);
		}

		// Writes nothing unless HasConditionalRowOrCellClasses finds some row or column classes.
		// Otherwise it gives the selection column header a StyleClass: value from the settings,
		// then initializes attributes, variables, SDT variables, actions and action groups. Here
		// action groups come last, whereas the row-class pass handles them before actions.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			var cols = GetChildByType<GridColumnsNode>();
			if (!HasConditionalRowOrCellClasses(cols))
			{
				return;
			}

			if (ShouldIncludeRowSelection())
			{
				AppendLine(sb, "&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GridSelectionColumnClass);
			}

			foreach (var col in cols.GetChildrenByType<AttributeNode>())
			{
				AppendAttributeInitializationCodeForRowClass(col, sb);
			}

			foreach (var col in cols.GetChildrenByType<VariableNode>())
			{
				AppendVariableInitializationCodeForRowClass(col, sb);
			}

			foreach (var col in cols.GetChildrenByType<SDTVariableNode>())
			{
				AppendSDTVariableInitializationCodeForRowClass(col, sb);
			}

			foreach (var action in cols.GetChildrenByType<ActionNode>())
			{
				AppendActionInitializationCodeForRowClass(action, sb);
			}

			foreach (var actionGroup in cols.GetChildrenByType<ActionGroupNode>())
			{
				AppendActionGroupInitializationCodeForRowClass(actionGroup, sb);
			}
		}

		// Emits two lines for the selection column title. The first sets TitleFormat to 1. The
		// second sets a title holding an HTML checkbox whose onClick calls checkallgrid with the
		// selection variable name in quotes. Placeholder {0} fills both the target variable and
		// that quoted name; {1} fills the class attribute with string.Empty.
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			AppendLine(sb, string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			AppendLine(sb, string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}
		#endregion

		#region IVariablesGenerator Members
		// Grid metadata variable definitions come entirely from DefineGridMetadataVariables
		// applied to the current Model.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return this.DefineGridMetadataVariables(Model);

		}

		// Yields form variables lazily, so conditions are evaluated as the caller enumerates. Each
		// PaginationNode child with GeneratePageSizeSelector yields one 4-digit numeric page-size
		// variable. Scroll paging adds two numeric variables, records to load and initial records,
		// plus a boolean when scrolling is OnMouseClick. Complementary grid paging adds a numeric
		// footer size and a boolean loaded flag. Other navigation types add nothing beyond the
		// page-size variables.
		public override IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			foreach (PaginationNode paginationNode in base.GetChildrenByType<PaginationNode>())
			{
				if (paginationNode.GeneratePageSizeSelector)
				{
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(PageSizeControlVariable.Name, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.NUMERIC, 4, 0), false);
				}
			}
			if (NavigationType == GridNavigation.ScrollPaging)
			{
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(RecordsToLoadControlVariable, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.NUMERIC, 4, 0), false);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(InitialRecordsToLoadControlVariable, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.NUMERIC, 4, 0), false);
				if (ScrollingType == GridScrollType.OnMouseClick)
				{
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(LoadMoreMouseDownControlVariable, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.BOOLEAN, 0, 0), false);
				}
			}
			else if (NavigationType == GridNavigation.ComplementaryGridPaging)
			{
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(this.FooterSizeControlName, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.NUMERIC, 4, 0), false);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(this.IsFooterLoadedGridOrControlName, new Jalnora.SELDAZO.Common.Types.SELDAZOType(eDBType.BOOLEAN, 0, 0), false);
			}
			yield break;
		}
		#endregion

		#region IGrid Members

		// Returns the columns a user may show or hide at runtime, in child order, leaving out
		// actions, action groups and dynamic columns. The foreach casts every child of the columns
		// node to ColumnBaseNode, so a child of another type would throw InvalidCastException.
		public override IEnumerable<Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (ColumnBaseNode col in GetChildByType<GridColumnsNode>())
			{
				if (!(col is ActionNode || col is ActionGroupNode || col is GridDynamicColumn))
					yield return col;
			}

			yield break;
		}

		// Resolves the FreezeColumnTitlesControlContainer template, giving
		// FreezeColumnTitlesContainer_{InternalName}.
		public override string FreezeGridColumnTitles
		{
			get
			{
				return GetControlName("FreezeColumnTitlesControlContainer");
			}
		}

		// Resolves the FreezeColumnTitles variable template, giving
		// FreezeColumnTitles_{InternalName}.
		public override string FreezeGridColumnTitleVariableName
		{
			get
			{
				return GetVariableName("FreezeColumnTitles");
			}
		}
		#endregion

		#region IStandardActionsSecurity Members
		// Export is reported only for web component template forms whose grid has a base table or
		// an inferred for-each without one. The root node is read with an as-cast, so a root that
		// is not a WebFormNode yields null and the call throws rather than returning false.
		public bool IsExportSupported()
		{
			return ((Part.RootNode as WebFormNode).GetWebFormGeneratorType() == WebFormGenerators_Enum.WebComponentTemplate)
				&& (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		#endregion

		#region IGenerateObject Members

		// Flattens the objects from every export generator into a single lazy sequence. The order
		// follows ExportGenerators.List, then each generator's own order.
		public IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetObjectGenerators()
		{
			foreach (var eg in ExportGenerators.List)
			{
				foreach (var objectGen in eg.GetGeneratedObjects())
				{
					yield return objectGen;
				}
			}

			yield break;
		}

		#endregion
		#region IReportHelper Members

		// Looks up the export generator for the report type and casts it directly to
		// ImportExportGenerator. A null entry returns a null helper; an entry of another type
		// throws InvalidCastException.
		public Jalnora.SELDAZO.Common.IBaseReportHelper GetReportHelper(Jalnora.SELDAZO.Common.Report.ReportTypes exportAction)
		{
			var generator = (ImportExportGenerator)ExportGenerators[exportAction];
			return generator != null ? generator.BaseReportHelper : null;
		}

		#endregion
	}
}
