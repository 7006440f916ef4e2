/*
 * Writes the source lines for a grid's refresh logic and exposes the grid's variables,
 * runtime-customizable columns and export generators. The class attributes bind logical keys to
 * name templates built from the grid's internal name, and GetVariableName, GetControlName and
 * GetMethodName resolve those keys when code is emitted. AppendSpecificGridRefreshCode drives the
 * emission. It may sync the order-by selection, may call the grid configuration subroutine, and
 * then hands off to the conditional-class and column-selection steps. Conditional class code is
 * only written when HasConditionalRowOrCellClasses finds a class at grid level or on a column.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.IO;
using Artech.Common.Util;

using Artech.Common.Helpers;
using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Framework.Commands;

using Artech.Udm.Framework;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.IO;

using Jalnora.SELDAZO.ObjectDesigner.Services.Style;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Nodes.Interfaces;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common.ObjCategories;
using LanviRa.Utils;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.DataSelector;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebPanel;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Helpers.Encoders;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a logical key with a template containing
	// {InternalName}, so every grid instance gets its own names. The OrderByUC and ExtendedGridUC
	// keys use identical template text, and the ColumnOrderChanged and OrderByUCClick events hook
	// members of that control.
	[NodeDefinition("Grid", false, "Grid",
		InternalNameVisible=true, InternalNameDescription = "Name",
		ManagesChildrenSet=true,
		CaptionProperties="InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PROTECTED, "ExcelErr_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef ("ExportToCsvControl", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "ExtendedGridUC_{InternalName}", false)]

	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PROTECTED, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.PROTECTED, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'Export_{InternalName}'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PROTECTED, "GridOrder_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "{InternalName}.OnLineActivate", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.PROTECTED, ControlVisibilityType_Enum.PROTECTED, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PROTECTED, "GridOrders_{InternalName}", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PUBLIC, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.PROTECTED, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PROTECTED, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PROTECTED, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PROTECTED, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PROTECTED, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PROTECTED, "FreezeColumnTitles_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView,
		IGenerateObject,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator
	{
		#region App Events
		// Appends per-cell class setup for one given row class. If the grid has row selection, the
		// checkbox column is first given a class expression built from the header class and
		// rowClass. Cells are then set up in this order: action groups and actions from the
		// columns node, then the GridAttributes, GridVariables and GridSDTVariables collections.
		// It passes rowClass to the three-argument SetupDynamicCell overload.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			if (ShouldIncludeRowSelection())
			{
				List<string> list = new List<string>();
				// The header class always comes first, so the selection column keeps the header
				// styling even when a row class is added.
				list.Add(((FormDesignerPart)Model).GetSettingsProperties<WebPanelDesignerSettings>().HeaderClass);
				// A null or empty rowClass leaves a single item, so no separator is emitted.
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				// Each class becomes an expression, and the expressions are joined into a
				// generated concatenation with a space literal between them. For header class H
				// and row class R the result is ToClassExpression(H) + !" " +
				// ToClassExpression(R); with only H it is just ToClassExpression(H).
				string columnClass = string.Join(" + !\" \" + ", list.Select(cssClass => ToClassExpression(cssClass)).ToArray());
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnClass = ", columnClass));
			}

			foreach (ActionGroupNode actionGroup in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(actionGroup, sb, rowClass);
			}
			foreach (ActionNode action in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(action, sb, rowClass);
			}
			// OfType filters the attribute collection by type, so any element that is not an
			// AttributeNode is skipped rather than causing a cast failure.
			foreach (AttributeNode attribute in System.Linq.Enumerable.OfType<AttributeNode>(GridAttributes))
			{
				ColumnMetadataGenerator.SetupDynamicCell(attribute, sb, rowClass);
			}
			foreach (VariableNode variable in System.Linq.Enumerable.OfType<VariableNode>(GridVariables))
			{
				ColumnMetadataGenerator.SetupDynamicCell(variable, sb, rowClass);
			}
			foreach (SDTVariableNode sdtVariable in System.Linq.Enumerable.OfType<SDTVariableNode>(GridSDTVariables))
			{
				ColumnMetadataGenerator.SetupDynamicCell(sdtVariable, sb, rowClass);
			}
		}

		/// <summary>
		/// Tells if this <see cref="GridNode"/> instance has conditional
		/// row classes defined in the grid itself or in some of its columns.
		/// </summary>
		/// <param name="cols">The columns node of the grid.</param>
		/// <returns><c>true</c> if some class of the grid or its columns
		/// has conditional row classes honored for the grid.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			// Grid-level conditional row classes short-circuit the column scan.
			if (HasConditionalRowClasses())
			{
				return true;
			}

			// Only the direct children of the columns node are inspected. Action and action group
			// columns never make this return true.
			foreach (BaseDesignerNode column in cols.Children)
			{
				AttributeNode attribute = column as AttributeNode;
				if (attribute != null && attribute.ConditionalClasses != null &&
					!Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(attribute.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}

				VariableNode variable = column as VariableNode;
				// Hidden variables are ignored here, while attributes and SDT variables count even
				// without a visibility check.
				if (variable != null && !variable.IsHidden && variable.ConditionalClasses != null &&
					!Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(variable.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}

				SDTVariableNode sdtVariable = column as SDTVariableNode;
				if (sdtVariable != null && sdtVariable.ConditionalClasses != null &&
					!Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(sdtVariable.ConditionalClasses.ConditionalClasses))
				{
					return true;
				}
			}
			// Reached when neither the grid nor any qualifying column has a non-empty conditional
			// class list.
			return false;
		}

		/// <summary>
		/// Tells if the grid has conditional row classes, either
		/// with a dynamic variable or with defined conditionals.
		/// </summary>
		/// <returns>True if the grid has the possibility to override
		/// the row class for some rows.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			// A null ConditionalRowClasses, a null inner list or an empty list all give false.
			return ConditionalRowClasses != null && ConditionalRowClasses.ConditionalClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(ConditionalRowClasses.ConditionalClasses);
		}

		#endregion

		#region Code Generation

		// Order matters: the order-by sync and grid configuration come before the class and
		// column-selection code, so later steps run against the applied configuration.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the OrderedBy variable into SelectedOrderBy so the order-by control
				// reflects the order currently in use.
				sb.AppendLine(string.Concat("&", GetVariableName("SelectedOrderBy"), " = &", GetVariableName("OrderedBy")));
			}
			if (ShouldGenerateGridConfiguration())
			{
				// Emits a Do call to the subroutine named by the ApplyGridConfiguration template.
				sb.AppendLine("Do " + GetMethodName("ApplyGridConfiguration"));
			}
			AppendConditionalRowClassesInitializationCode(sb);
			AppendRuntimeColumnSelectionCode(sb, GetRuntimeColumnSelectionColumns());
		}

		/// <summary>
		/// Appends code that sets up row classes for this grid, allowing some
		/// of them to be conditional based on attribute values, grid variables
		/// or even current grid line position.
		/// </summary>
		/// <param name="sb">The <see cref="StringBuilder" /> instance being used
		/// to generate the code.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			// Fetched once and reused for both the check and the loops below.
			GridColumnsNode childByType = GetChildByType<GridColumnsNode>();
			// Without any conditional class, nothing is emitted, not even the header class line.
			if (!HasConditionalRowOrCellClasses(childByType))
			{
				return;
			}

			if (ShouldIncludeRowSelection())
			{
				// Unlike the expression used for a specific row class, this assigns the header
				// class directly as a StyleClass literal to the selection column's header.
				sb.AppendLine(string.Concat("&", GetVariableName("ItemSelected"), ".ColumnHeaderClass = StyleClass:", ((FormDesignerPart)Model).GetSettingsProperties<WebPanelDesignerSettings>().HeaderClass));
			}

			// Uses the overload without a row class and reads every column type from the columns
			// node. The order here is attributes, variables, SDT variables, actions and then
			// action groups.
			foreach (AttributeNode attribute in childByType.GetChildrenByType<AttributeNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(attribute, sb);
			}
			foreach (VariableNode variable in childByType.GetChildrenByType<VariableNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(variable, sb);
			}
			foreach (SDTVariableNode sdtVariable in childByType.GetChildrenByType<SDTVariableNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(sdtVariable, sb);
			}
			foreach (ActionNode action in childByType.GetChildrenByType<ActionNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(action, sb);
			}
			foreach (ActionGroupNode actionGroup in childByType.GetChildrenByType<ActionGroupNode>())
			{
				ColumnMetadataGenerator.SetupDynamicCell(actionGroup, sb);
			}
		}

		// Emits the check-all header for the ItemSelected column. The title format is set to the
		// checkbox format, and the title is raw HTML whose click handler calls checkallgrid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// TITLE_FORMAT_CHECKBOX = 1
			sb.AppendLine(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected")));
			// {0} is used twice: once as the variable being assigned and once as the quoted
			// argument to checkallgrid. {1} is string.Empty, so the class attribute is always
			// empty.
			sb.AppendLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty));
		}


		/// <summary>Retrieves the list of variables associated with this instance.</summary>
		/// <returns>A list of variables associated with this <see cref="GridNode" />.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
		{
			// The metadata variable definitions come entirely from GridExtensionsHelper, given
			// this grid and its model.
			return GridExtensionsHelper.DefineGridMetadataVariables(this, base.Model);
		}

		// Yields exactly what the base implementation yields, lazily, in the same order.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			foreach (FormVariable variable in base.GetVariables(varPart))
			{
				yield return variable;
			}
		}

		/// <summary>
		/// Gets the columns of current grid where end users can
		/// apply customizations like column visibility, freezing
		/// and ordering in runtime.
		/// </summary>
		/// <returns>An enumerable collection of columns that can be
		/// customized by the end user at runtime.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			// Group columns are not supported, so select only
			// top columns that can be directly customized
			foreach (ICustomizableColumn column in GetChildByType<GridColumnsNode>().GetSelectableColumns())
			{
				// Enumeration is deferred, so the columns node is only looked up when a caller
				// starts iterating.
				yield return column;
			}
		}

		public override string FreezeGridColumnTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the container control from the FreezeColumnTitlesControlContainer
				// template.
				return GetControlName("FreezeColumnTitlesControlContainer");
			}
		}

		public override string FreezeGridColumnTitleVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the variable that holds the freeze-titles setting.
				return GetVariableName("FreezeColumnTitles");
			}
		}

		/// <summary>
		/// Checks if export is supported in current grid.
		/// </summary>
		/// <returns>True is export is supported. It may not be supported depending of the grid type and allowed parameters.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			// The model's root node must be a WebFormNode. Export is supported only with the HTML
			// generator and for grids with a base table or a for-each inferred without one.
			return (Model.RootNode as WebFormNode).GeneratorsSystem == WebFormGenerators_Enum.HTML && (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the objects produced by every registered import/export generator into one
			// sequence.
			return ExportGenerators.List.SelectMany((ImportExportGenerator ie) => ie.GetGeneratedObjects());
		}

		/// <summary>
		/// Returns the <see cref="IBaseReportHelper"/> that are associated to a specific exportAction type in the grid.
		/// </summary>
		/// <param name="exportAction"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// When the entry returned for exportAction is null, the null-conditional operator
			// returns null instead of dereferencing it.
			return ExportGenerators[exportAction]?.BaseReportHelper;
		}
		#endregion
	}
}
