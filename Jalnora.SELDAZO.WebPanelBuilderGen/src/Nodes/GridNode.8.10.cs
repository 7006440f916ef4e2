/*
 * Part of the GridNode class that builds code for a web panel grid. At refresh time it writes
 * lines into a StringBuilder in a fixed order: it copies the ordered-by value into the user
 * control's variable, calls the grid configuration subroutine, sets up conditional class
 * assignments and then adds each cell's row-class expression. The rest of the file reports what
 * the grid adds to its object: extra variables (including an optional grid metadata collection),
 * columns the user can choose at runtime, the objects made by export generators and their report
 * helpers. Names come from GetVariableName, GetControlName and GetMethodName, which take the keys
 * declared in the class attributes.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interop;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Events;
using Jalnora.SELDAZO.Common.Helpers.Grids;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridPerformanceImprovement;
using Jalnora.Genexus.Common.Parts;
using System.Text;
using Jalnora.SELDAZO.CommonClassNodesGen.Support;
using Jalnora.SELDAZO.Common.CustomActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RestAPI;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.ThemesImpl.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each variable, control and method gets a name template that contains {InternalName}, so two
	// grids on one panel get different names. Keys such as SelectedOrderBy, ItemSelected is not
	// among them, FreezeColumnTitles and ApplyGridConfiguration are the ones passed to the name
	// getters below.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", IsLocalVariable = true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "ExportToCsv_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", IsLocalVariable = true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", IsLocalVariable = true)]
	[ControlDef("ExportControl", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "Export_{InternalName}")]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Internal, "FreezeColumnTitles_{InternalName}", IsLocalVariable = true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Internal, "GridMetadata_{InternalName}", IsLocalVariable = true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", IsLocalVariable = true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", IsLocalVariable = true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Internal, "GridMetadataColumnGroup_{InternalName}", IsLocalVariable = true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Internal, "SelectedColumnOrder_{InternalName}", IsLocalVariable = true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Internal, "GridMetadataColumn_{InternalName}", IsLocalVariable = true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Internal, "GridMetadataActionGroup_{InternalName}", IsLocalVariable = true)]

	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", IsLocalVariable = true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged", IsLocalVariable = true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", IsLocalVariable = true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ExportToCsv_{InternalName}'", IsLocalVariable = true)]
	[ControlDef("SelectColumns", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "SELDAZOSelectColumns{InternalName}")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedStatic, "'ToggleContentView_{InternalName}'", IsLocalVariable = true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ImportFromCsv_{InternalName}'", IsLocalVariable = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyGridConfiguration({InternalName})'", IsLocalVariable = true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", IsLocalVariable = true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", IsLocalVariable = true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'", IsLocalVariable = true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", IsLocalVariable = true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", IsLocalVariable = true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Obsolete, ControlVisibilityType_Enum.Internal, "ExtendedGridUC_{InternalName}")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region Methods

		// Writes the code that joins rowClass into each cell's class. It first handles the
		// selection checkbox column, when row selection is on. It then goes through action groups
		// and actions found under the columns node, and attributes, variables and SDT variables
		// taken from the grid collections. AppendConditionalClassCodeForGridVariable writes the
		// code for each item.
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				// The theme class always comes first, so the selection column keeps its theme
				// styling even when rowClass is empty.
				var styleClasses = new List<string>();
				styleClasses.Add(((FormDesignerPart)Design).GetSettingsProperties<WebPanelDesignerSettings>().CommonThemeClass);

				if (!string.IsNullOrEmpty(rowClass))
					styleClasses.Add(rowClass);

				// The result is a string expression for the generated code. For theme class T and
				// rowClass R it reads !'T' + !" " + !'R'. With an empty rowClass it is just !'T'.
				var styleClass = string.Join(" + !\" \" + ", styleClasses.Select(x => $"!'{x}'").ToArray());

				sb.AppendLine($"&{GetVariableName("ItemSelected")}.ColumnClass = {styleClass}");
			}

			// The cols value is used without a null check, so the grid needs a GridColumnsNode
			// child here.
			var cols = GetChildByType<GridColumnsNode>();

			//ActionGroups
			foreach (var item in cols.GetChildrenByType<ActionGroupNode>())
			{
				AppendConditionalClassCodeForGridVariable(item, sb, rowClass);
			}
			//Actions
			foreach (var item in cols.GetChildrenByType<ActionNode>())
			{
				AppendConditionalClassCodeForGridVariable(item, sb, rowClass);
			}

			//Attributes
			foreach (var item in this.GridAttributes.OfType<AttributeNode>())
			{
				AppendConditionalClassCodeForGridVariable(item, sb, rowClass);
			}

			//Variables
			foreach (var item in this.GridVariables.OfType<VariableNode>())
			{
				AppendConditionalClassCodeForGridVariable(item, sb, rowClass);
			}

			//SDT Variables
			foreach (var item in this.GridSDTVariables.OfType<SDTVariableNode>())
			{
				AppendConditionalClassCodeForGridVariable(item, sb, rowClass);
			}
		}

		// Stops and returns true at the first sign of conditional styling. That can be row
		// classes, or a non-empty class list on an attribute, a visible variable or an SDT
		// variable column. Hidden variables, actions and action groups are never checked, so on
		// their own they cannot make this true.
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses()) return true;
			//Attrs, checking inside the AttributeNode
			foreach (var item in cols.Children)
			{
				if (item is AttributeNode attr &&
					attr.ConditionalClasses != null &&
					!attr.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				else if (item is VariableNode variable &&
					!variable.IsHidden &&
					variable.ConditionalClasses != null &&
					!variable.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
				else if (item is SDTVariableNode sdtVariable &&
					sdtVariable.ConditionalClasses != null &&
					!sdtVariable.ConditionalClasses.ConditionalClasses.IsEmpty())
				{
					return true;
				}
			}
			return false;
		}

		// Each level is checked for null before IsEmpty is called, so a missing row-class
		// definition counts as "no row classes".
		private bool HasConditionalRowClasses()
		{
			return ConditionalRowClasses != null &&
				ConditionalRowClasses.ConditionalClasses != null &&
				!ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		/// <summary>
		/// Additional code for grids
		/// </summary>
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// The order of the calls decides the order of lines in the refresh code. The
			// ordered-by value is synced first, then configuration is applied, then classes are
			// set up, and the row-class expressions come last.
			if (ShouldGenerateOrderByUserControl())
			{
				sb.AppendLine($"&{GetVariableName("SelectedOrderBy")} = &{GetVariableName("OrderedBy")}");
			}

			if (ShouldGenerateGridConfiguration())
				sb.AppendLine($"Do {GetMethodName("ApplyGridConfiguration")}");

			AppendConditionalRowClassesInitializationCode(sb);
			AppendChildConditionalClassCodeForRowClass(sb, RowClass);
		}

		// Writes nothing unless HasConditionalRowOrCellClasses finds conditional styling. When it
		// does, it first sets the header class of the selection column. It then writes class
		// assignments for attributes, variables, SDT variables, actions and action groups, in that
		// order.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			var columnsNode = this.GetChildByType<GridColumnsNode>();

			if (!HasConditionalRowOrCellClasses(columnsNode))
				return;

			if (ShouldIncludeRowSelection())
				sb.AppendLine($"&{GetVariableName("ItemSelected")}.ColumnHeaderClass = StyleClass:{((FormDesignerPart)Design).GetSettingsProperties<WebPanelDesignerSettings>().CommonThemeClass}");

			// Assing styles for conditional classes
			foreach (var item in columnsNode.GetChildrenByType<AttributeNode>())
			{
				AppendClassAssignages(item, sb);
			}
			foreach (var item in columnsNode.GetChildrenByType<VariableNode>())
			{
				AppendClassAssignages(item, sb);
			}
			foreach (var item in columnsNode.GetChildrenByType<SDTVariableNode>())
			{
				AppendClassAssignages(item, sb);
			}
			foreach (var item in columnsNode.GetChildrenByType<ActionNode>())
			{
				AppendClassAssignages(item, sb);
			}
			foreach (var item in columnsNode.GetChildrenByType<ActionGroupNode>())
			{
				AppendClassAssignages(item, sb);
			}
		}

		/// <summary>
		/// Generates the deprecated check all code
		/// </summary>
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// The title is written as raw HTML. Its checkbox calls checkallgrid with the quoted
			// name of the selection variable.
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// {0} appears twice, once as the variable reference and once inside the onClick
			// argument. {1} fills the class attribute and is given string.Empty, so the generated
			// class is always empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}

		#endregion

		#region Override Methods

		// The grid metadata variable definitions come from DefineGridMetadataVariables, based on
		// the current Model.
		public IEnumerable<VariableDefinition> GetVariables()
		{
			return this.DefineGridMetadataVariables(this.Model);
		}

		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The base variables are always yielded first. The metadata collection is added only
			// after them.
			foreach (var var in base.GetVariables(varPart))
			{
				yield return var;
			}

			// Both conditions must hold. The experimental version must be allowed in the model
			// configuration, and the GridMetadata export generator must be enabled.
			if (Model.Configuration.ExperimentalVersionCanBeUsed &&
				ExportGenerators.GridMetadata.IsEnabled)
			{
				// The data type points to the generator's SDT by Guid and is marked as a
				// collection. The variable takes the name of that object definition.
				Variables.DataTypeDefinition dataType = new SDTDataTypeDefinition(ExportGenerators.GridMetadata.ObjectDefinition.Guid);
				dataType.Collection = true;
				yield return new FormVariable(ExportGenerators.GridMetadata.ObjectDefinition.Name, dataType);
			}
		}

		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// Each item is cast directly, so an item that does not implement ICustomizableColumn
			// throws InvalidCastException while the loop runs.
			foreach (var item in DesignHelper.GetGridChildrenForRuntimeColumnSelection(this))
			{
				yield return (ICustomizableColumn)item;
			}
		}

		public override string FreezeGridColumnTitles
		{
			get { return GetControlName("FreezeColumnTitlesControlContainer"); }
		}

		public override string FreezeGridColumnTitleVariableName
		{
			get { return GetVariableName("FreezeColumnTitles"); }
		}

		public bool IsExportSupported()
		{
			// The cast uses as, and form is then read without a null check.
			WebFormNode form = Design.Part as WebFormNode;

			// Returns true only for the jQueryMobile generator together with a grid that has a
			// base table or an inferred for-each. Every other pair of generator and grid type
			// returns false.
			return form.WebFormGenerator == WebFormGenerators_Enum.jQueryMobile &&
				(GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered) ;
		}

		/// <summary>
		/// Returns the objects generated by the export generators
		/// </summary>
		/// <returns>IEnumerable<IObjectGenerator></returns>
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// The generated objects of all export generators are joined into one sequence. It is
			// built lazily each time it is enumerated.
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		/// <summary>
		/// Returns the report helper for the given export action
		/// </summary>
		/// <param name="exportAction">Export action</param>
		/// <returns>The IBaseReportHelper</returns>
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// The indexer looks up the generator for the export action. A null result is handed
			// back to the caller as null, not as an error.
			ImportExportGenerator imageExportGen = ExportGenerators[exportAction];

			if (imageExportGen == null)
				return null;
			else
				return imageExportGen.BaseReportHelper;
		}

		#endregion
	}
}
