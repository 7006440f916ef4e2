/*
 * Generates source text for one grid into a StringBuilder: refresh code, conditional row and cell
 * class setup, row-selection column classes and a legacy check-all header, and also reports export
 * support and export generators. AppendSpecificGridRefreshCode drives the refresh path: it may
 * copy the ordering into the order-by variable, may call the grid configuration subroutine, then
 * emits conditional class initialization and finally the column refresh code. Class initialization
 * is skipped unless the grid or one of its direct columns has conditional classes. Generated
 * identifiers come from GetVariableName, GetMethodName and GetControlName. Export queries read the
 * ExportGenerators collection, keyed by report type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the node's controls, variables and methods with name templates
	// containing {InternalName}, which gives each grid instance its own generated names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
	 InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.ClientControl, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}")]

    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]

    [MethodDef("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate"), MethodDef("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Emits row-selection class code: first the selection column's class expression, then the
		// same call on every column child, with rowClass passed through unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, String rowClass)
		{
			// The ColumnClass assignment is written only when row selection is on; the child loops
			// below run either way.
			if (ShouldIncludeRowSelection())
			{
				List<string> predicateStrings = new List<string>();
				// The header CSS class from the web panel designer settings is always the first
				// term, and the row class is appended only when non-empty.
				predicateStrings.Add(((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ManageColumnVisibilityAndSelectionHeaderCssClass);

				if (!string.IsNullOrEmpty(rowClass))
					predicateStrings.Add(rowClass);

				// Each term is quoted as a literal and joined with a literal space. For settings
				// class "H" and rowClass "R" this gives !"H" + !" " + !"R"; with an empty rowClass
				// it is just !"H".
				string val = string.Join(" + !\" \" + ", predicateStrings.Select<string, string>(p => "!\"" + p + "\"").ToArray<string>());
				sb.Append("&" + GetVariableName("ItemSelected") + ".ColumnClass = " + val).AppendLine();
			}

			// Children are visited in a fixed order: action groups, actions, attributes,
			// variables, then SDT variables, so their emitted lines appear in that order.
			foreach (ActionGroupNode actionGroupNode in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
				actionGroupNode.AppendMethodCodeForRowSelection(sb, rowClass);
			foreach (ActionNode actionNode in GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
				actionNode.AppendMethodCodeForRowSelection(sb, rowClass);
			// The grid collections are cast to the non-generic IEnumerable, and OfType keeps only
			// elements of the expected node type and drops the rest.
			foreach (AttributeNode attributeNode in ((System.Collections.IEnumerable)GridAttributes).OfType<AttributeNode>())
				attributeNode.AppendMethodCodeForRowSelection(sb, rowClass);
			foreach (VariableNode variableNode in ((System.Collections.IEnumerable)GridVariables).OfType<VariableNode>())
				variableNode.AppendMethodCodeForRowSelection(sb, rowClass);
			foreach (SDTVariableNode sdtVariableNode in ((System.Collections.IEnumerable)GridSDTVariables).OfType<SDTVariableNode>())
				sdtVariableNode.AppendMethodCodeForRowSelection(sb, rowClass);
		}

		// Returns true if the grid has conditional row classes, or if any direct child of cols is
		// a column with a non-empty conditional class list.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
				return true;
			return ((IEnumerable<BaseDesignerNode>)cols.Children).Any<BaseDesignerNode>(col =>
			{
				AttributeNode attributeNode = col as AttributeNode;
				if (attributeNode != null && attributeNode.ConditionalClasses != null && !((IEnumerable<ConditionalThemeClass>)attributeNode.ConditionalClasses.ConditionalClasses).IsEmpty<ConditionalThemeClass>())
					return true;
				VariableNode variableNode = col as VariableNode;
				// Hidden variable columns are ignored here; attribute and SDT columns are checked
				// whatever their visibility.
				if (variableNode != null && !variableNode.IsHidden && variableNode.ConditionalClasses != null && !((IEnumerable<ConditionalThemeClass>)variableNode.ConditionalClasses.ConditionalClasses).IsEmpty<ConditionalThemeClass>())
					return true;
				SDTVariableNode sdtVariableNode = col as SDTVariableNode;
				// Any other child type, such as actions, never counts as having conditional
				// classes in this check.
				return sdtVariableNode != null && sdtVariableNode.ConditionalClasses != null && !((IEnumerable<ConditionalThemeClass>)sdtVariableNode.ConditionalClasses.ConditionalClasses).IsEmpty<ConditionalThemeClass>();
			});
		}

		// Both the container and its inner list must be non-null; an empty list returns false, the
		// same as a missing one.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasConditionalRowClasses()
		{
			if (((BaseGridNode)this).ConditionalRowClasses != null && ((BaseGridNode)this).ConditionalRowClasses.ConditionalClasses != null)
				return !((IEnumerable<ConditionalThemeClass>)((BaseGridNode)this).ConditionalRowClasses.ConditionalClasses).IsEmpty<ConditionalThemeClass>();
			return false;
		}

		// The order of the emitted lines matters: ordering and configuration come before class
		// initialization, and column refresh code comes last.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			// When the order-by control is generated, the selected order-by variable is set from
			// the OrderedBy variable, which keeps the control in step with the current sort.
			if (this.ShouldGenerateOrderByUserControl())
				sb.Append("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("OrderedBy")).AppendLine();
			if (this.ShouldGenerateGridConfiguration())
				sb.Append("Do " + GetMethodName("ApplyGridConfiguration")).AppendLine();
			this.AppendConditionalRowClassesInitializationCode(sb);
			this.AppendColumnsRefreshCode(sb, GetGridColumns());
		}

		// Emits the initial conditional row and cell class code. It emits nothing at all when
		// HasConditionalRowOrCellClasses finds no conditional classes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();
			if (!this.HasConditionalRowOrCellClasses(gridColumnsNode))
				return;
			// With row selection on, the selection column header gets the settings CSS class
			// through a StyleClass: literal.
			if (this.ShouldIncludeRowSelection())
				sb.Append("&" + GetVariableName("ItemSelected") + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ManageColumnVisibilityAndSelectionHeaderCssClass).AppendLine();
			// Initialization runs per child type in the order attributes, variables, SDT
			// variables, actions, action groups. This differs from the order used in
			// AppendChildConditionalClassCodeForRowClass.
			foreach (AttributeNode attributeNode in gridColumnsNode.GetChildrenByType<AttributeNode>())
				attributeNode.GenerateRowOrCellClassInitializationCode(sb);
			foreach (VariableNode variableNode in gridColumnsNode.GetChildrenByType<VariableNode>())
				variableNode.GenerateRowOrCellClassInitializationCode(sb);
			foreach (SDTVariableNode sdtVariableNode in gridColumnsNode.GetChildrenByType<SDTVariableNode>())
				sdtVariableNode.GenerateRowOrCellClassInitializationCode(sb);
			foreach (ActionNode actionNode in gridColumnsNode.GetChildrenByType<ActionNode>())
				actionNode.GenerateRowOrCellClassInitializationCode(sb);
			foreach (ActionGroupNode actionGroupNode in gridColumnsNode.GetChildrenByType<ActionGroupNode>())
				actionGroupNode.GenerateRowOrCellClassInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			// TitleFormat is set to 1 before Title is assigned the HTML text for the selection
			// column header.
			sb.Append(string.Format("&{0}.TitleFormat = 1", GetVariableName("ItemSelected"))).AppendLine();
			// Both {0} slots receive the ItemSelected variable name, so the checkbox onClick calls
			// checkallgrid with that name quoted. {1} is string.Empty, which leaves the class
			// attribute empty.
			sb.Append(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", GetVariableName("ItemSelected"), string.Empty)).AppendLine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Variable definitions come entirely from the shared helper, which receives this grid
			// as IGrid along with the model.
			return GridExtensionsHelper.DefineGridMetadataVariables((IGrid)this, Model);
		}

		public override string FreezeGridColumnTitles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the generated control name for the freeze-titles container, resolved
				// from its declared template.
				return GetControlName("FreezeColumnTitlesControlContainer");
			}
		}

		public override string FreezeGridColumnTitleVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the generated name of the variable that holds the freeze-titles setting.
				return GetVariableName("FreezeColumnTitles");
			}
		}

		// Export is supported only when the root form's selected generator is Web and the grid
		// type is WithBaseTable or WithoutBaseTableForEachInfered.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsExportSupported()
		{
			WebFormNode webFormNode = DesignerPart.RootNode as WebFormNode;
			if (webFormNode.GetGeneratorsSelectedByModule() != WebFormGenerators_Enum.Web)
				return false;
			// Any grid type other than these two returns false; WithBaseTable falls through to
			// true.
			if (((BaseGridNode)this).GridType != BaseGridNode.GridType_Enum.WithBaseTable)
				return ((BaseGridNode)this).GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Flattens the generated objects of every registered export generator into one
			// sequence; with no generators it is empty.
			return ((IEnumerable<ImportExportGenerator>)((BaseGridNode)this).ExportGenerators.List).SelectMany<ImportExportGenerator, IObjectGenerator>((Func<ImportExportGenerator, IEnumerable<IObjectGenerator>>)(ie => ie.GetGeneratedObjects()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// The indexer looks up the generator for the requested report type. A null result
			// means none is registered, and the method then returns null instead of a helper.
			object obj = ((BaseGridNode)this).ExportGenerators[exportAction];
			if (obj != null)
				return ((ImportExportGenerator)obj).BaseReportHelper;
			return (IBaseReportHelper)null;
		}
	}
}
