/*
 * Produces the code, variables and columns that a grid node adds to a generated web panel. The
 * attributes on the class declare events, subroutines, variables and user controls by id, with
 * name templates built around {InternalName}; the methods resolve those same ids through
 * GetVariableNameFromId and GetControlNameFromId. AppendGridRefreshAggregationSpecificCode adds to
 * the base refresh code so that a totals collection is rebuilt from the aggregated columns.
 * GetVariables adds a runtime freeze-titles variable, or a warning when no column settings exist.
 * Export support depends on the parent form type and the grid type, and report helpers are looked
 * up in ExportGenerators by export action.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GXparts = Artech.Genexus.Common.Parts;
using Helpers = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Messages = LanviRa.Resources.Messages;
using Nodes = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template's {InternalName} placeholder lets several grids on one panel get distinct
	// event, variable and control names; the first argument is the id the methods below look up.
	[CodeParseHelper.MethodDef("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ExportToCsvEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'ExportToCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ImportFromCsv", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'ImportFromCsv_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'Export_{InternalName}'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.SubroutineWithParameters, CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]

	[CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.SubroutineWithParameters, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'E_HideShowColumns({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'E_SelectColumns({InternalName})'", true)]
    [CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", CodeParseHelper.MethodType_Enum.SubroutineWithParameters, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "{InternalName}.OnLineActivate", true)]
	[CodeParseHelper.MethodDef("ApplyGridConfiguration", CodeParseHelper.MethodType_Enum.SubroutineWithParameters, CodeParseHelper.MethodVisibilityType_Enum.ProtectedFinal, "'E_ApplyGridConfiguration({InternalName})'", true)]
    public class GridNode : BaseGridNode, ObjectDesigner.Interop.IVariablesGenerator, Common.IGrid, Common.IStandardActionsSecurity, ObjectDesigner.Interop.IGenerateObject
	{
        #region Methods
        // Writes generated refresh code line by line: the base output first, then code that binds
        // the totals control to the grid, empties the totals collection and adds one entry per
        // aggregated column.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendGridRefreshAggregationSpecificCode(StringBuilder sb)
        {
            // The base call comes first, so the aggregation lines always follow the base refresh
            // code.
            base.AppendGridRefreshAggregationSpecificCode(sb);

            // Binds the totals control to the grid's runtime internal name so it knows which grid
            // the totals belong to.
            sb.AppendLine(GetControlNameFromId("GridTotalsUC") + ".GridControlName = " + GetControlNameFromId("Grid") + ".InternalName");
            // The collection is cleared on every refresh, so it holds only the totals computed by
            // this pass rather than adding to earlier ones.
            sb.AppendLine("&" + GetVariableNameFromId("GridTotals") + ".Clear()");

            // Column indexes are 1-based and shift by one when row selection is included. For
            // example, with row selection the third child column gets index 4, and without it that
            // column gets 3.
            int i = ShouldIncludeRowSelection() ? 2 : 1;
            // Only children of type GridColumnsNode are walked, in child order, and the index
            // follows that order.
            foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>())
            {
                // An empty caption stays empty only for children that are not IGridItem; those
                // children produce no total.
                string aggregation = "";
                if (node is IGridItem)
                {
                    // Sum picks the sum caption; every other value, None included, picks the
                    // average caption. None is then filtered out by the check below.
                    switch ((node as IGridItem).IncludeAggregation)
                    {
                        case IncludeAggregation_Enum.Sum:
                            aggregation = "K2BT_ColumnAggregation_Sum";
                            break;
                        default:
                            aggregation = "K2BT_ColumnAggregation_Average";
                            break;
                    }
                    if ((node as IGridItem).IncludeAggregation != IncludeAggregation_Enum.None)
                    {
                        // Each total is a fresh item filled with the column index, the caption key
                        // and the value of the column's variable as a formatted string, then
                        // appended to the collection.
                        sb.AppendLine("&" + GetVariableNameFromId("GridTotal") + " = new()");
                        sb.AppendLine("&" + GetVariableNameFromId("GridTotal") + ".ColumnIndex = " + i.ToString());
                        sb.AppendLine("&" + GetVariableNameFromId("GridTotal") + ".Caption = \"" + aggregation + "\"");
                        sb.AppendLine("&" + GetVariableNameFromId("GridTotal") + ".Value = &" + (node as IGridItem).Name + ".ToFormattedString()");
                        sb.AppendLine("&" + GetVariableNameFromId("GridTotals") + ".Add(&" + GetVariableNameFromId("GridTotal") + ")");
                    }
                }
                // The index advances for every child, including those without aggregation, so
                // later totals still line up with their own columns.
                i++;
            }
        }

        // Base variables are yielded first. Because this is an iterator, the warning below is
        // added to OutputMessages only when the sequence is enumerated that far, and again on each
        // enumeration.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<ObjectDesigner.Generator.FormVariable> GetVariables(GXparts.VariablesPart varPart)
        {
            foreach (var v in base.GetVariables(varPart))
                yield return v;

            // The freeze variable is considered only for grid types other than
            // WithoutBaseTableForEachNotInfered, and only when the effective setting asks for
            // runtime control.
            if (GridType != GridType_Enum.WithoutBaseTableForEachNotInfered
                && GetEffectiveFreezeColumnTitles() == Common.FreezeColumnTitlesEnum.RuntimeControl)
            {
                // Runtime freezing needs a GridColumnsNode child, so without one a warning takes
                // the place of the variable.
                if (!HasChildNodeType(typeof(GridColumnsNode)))
                    OutputMessages.Add(new WarningMessageWithParameters(
                        rowsClass: this, rowProperty: null,
                        messageId: Messages.FreezeColumnTitlesRuntimeNeedsGridSettings,
                        message: Messages.FreezeColumnTitlesRuntimeNeedsGridSettings));
                else
                    yield return Helpers.FreezeColumnTitlesRuntimeEntryPoint.GetVariable(this);
            }
        }

        // Columns from the GridColumnsNode children are used when any exist; otherwise the base
        // class supplies them. Cast runs lazily, so a child that does not implement
        // ICustomizableColumn throws an InvalidCastException only during enumeration.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override IEnumerable<Common.CommonGenerationHelpers.ICustomizableColumn> GetRuntimeColumnSelectionColumns()
        {
            if (HasChildNodeType(typeof(GridColumnsNode)))
            {
                foreach (var column in GetChildByType<GridColumnsNode>().Cast<Common.CommonGenerationHelpers.ICustomizableColumn>())
                    yield return column;
            }
            else
            {
                foreach (var column in base.GetRuntimeColumnSelectionColumns())
                    yield return column;
            }
        }
        #endregion

        #region IGenerateObject Members
        // Returns the whole list of export generators, so every export generator this grid holds
        // is exposed to object generation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Collections.Generic.IEnumerable<ObjectDesigner.Interop.IObjectGenerator> GetObjectGenerators()
        {
            return ExportGenerators.List;
        }


        #endregion

        #region IRuntimeFilters Members

        // True only when the parent form is a WebFormNode of GeneXus type and the grid type is
        // WithBaseTable or WithoutBaseTableForEachInfered; a null or other parent fails the
        // pattern match and gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsExportSupported()
        {
            return ParentForm is Nodes.WebFormNode webForm && webForm.Type == ObjectDesigner.Interop.WebFormGenerators_Enum.GeneXus 
                && (GridType == GridType_Enum.WithBaseTable || GridType == GridType_Enum.WithoutBaseTableForEachInfered);
        }

        // Resolves the control name declared for the FreezeColumnTitlesControlContainer id, which
        // follows the FreezeColumnTitlesContainer_{InternalName} template.
        public override string FreezeGridColumnTitles
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (string)GetControlNameFromId("FreezeColumnTitlesControlContainer");
        }

        // Resolves the variable name declared for the FreezeColumnTitles id, which follows the
        // FreezeColumnTitles_{InternalName} template.
        public override string FreezeGridColumnTitleVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => (string)GetVariableNameFromId("FreezeColumnTitles");
        }

        #endregion

        #region IGrid Members

        // Looks up the generator for the export action. A null entry gives a null helper through
        // the ?. operator, while a non-null generator of another type makes the direct cast throw.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Common.IBaseReportHelper GetReportHelper(Common.Report.ReportTypes exportAction)
        {
            return ((CollectionProcessingGenerator)ExportGenerators[exportAction])?.BaseReportHelper;
        }

        #endregion
    }
}
