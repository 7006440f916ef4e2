/*
 * Declares, through attributes, the controls, variables and methods a grid node adds to a
 * generated form, each named by a template that embeds {InternalName}. GenerateVariables lazily
 * yields the grid's form variables: three always, and the rest only when the matching feature flag
 * is on. GetValidColumns yields the default customizable columns and then, when runtime column
 * selection applies, the grid's attribute, variable and SDT columns that were chosen for it.
 * GenerateObject hands off to a fluent pattern helper chain and returns the result of its Complete
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelpers.Behaviors;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Structures;
using Jalnora.SELDAZO.Common.Structures.Events;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.Behaviors;
using GenCommon = Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.GridRuntimeColumnSelection;

using GHelper_Behaviours = Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.Behaviors;
using LanviRa.Utils;
using LanviRa.Resources;
using GHelper_DynCombobox = Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers.DynCombobox;
using GCommon = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template below embeds {InternalName}, so the names depend on the node's
    // InternalName; two grids on one form get separate controls and variables only if their
    // internal names differ.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "OrderByUC_{InternalName}")]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "GridTotalsUC_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "SELDAZOSelectColumns{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "FreezeColumnTitlesContainer_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "ColumnFilterSections_{InternalName}")]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "Export_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "OverflowMenuUC_{InternalName}")]
    [ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "ExportToCsv_{InternalName}")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Module, "GridFiltersUC_{InternalName}")]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "OrderByUC_{InternalName}.OrderByChanged", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        #region Variables Generators

        // NoInlining keeps the runtime from inlining this method. As an iterator, the body runs
        // only while a caller enumerates it, and it yields in a fixed order: GridOrders,
        // GridColumn, the optional error message, ExcelFileName, then SelectedOrderBy, GridTotal
        // with GridTotals, and FreezeColumnTitles when their conditions hold. That gives three
        // variables at least and eight at most.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        IEnumerable<FormVariable> IVariablesGenerator.GenerateVariables()
        {
            // Each block below reassigns this local from CreateVariable before configuring it,
            // instead of editing the variable yielded just before.
            GenCommon.Variable tmpVar;

            tmpVar = CreateVariable();
            VariableDefinition gridOrders = GridOrders.Value;
            // The definition is copied onto the variable first, so the Type, Description and
            // Source set after it replace any values this call wrote.
            gridOrders.ToVariable(tmpVar);
            tmpVar.Type = GenCommon.eDBType.SDT_COLLECTION;
            tmpVar.Description = "Grid Orders";
            // Source names the element type of the collection, which matches the SDT_COLLECTION
            // type set just above.
            tmpVar.Source = "Collection(GridOrder)";
            yield return new FormVariable(gridOrders.NameNoAmp, tmpVar);

            tmpVar = CreateVariable();
            VariableDefinition gridColumn = GridColumn.Value;
            gridColumn.ToVariable(tmpVar);
            tmpVar.Type = GenCommon.eDBType.VARCHAR;
            // A column value is held as text of up to 2048 characters.
            tmpVar.Length = 2048;
            tmpVar.Description = "GridColumn";
            yield return new FormVariable(gridColumn.NameNoAmp, tmpVar);

            #region Excel
            // The error message variable is added only when it is defined; without that, no
            // variable is yielded for it.
            if(ErrorMessage.IsDefined())
            {
                tmpVar = CreateVariable();
                VariableDefinition errorMsg = ErrorMesasge.Value;
                // The Excel variables use TransactionAndLocalScopeToVariable instead of the
                // ToVariable call used for the other variables here.
                errorMsg.TransactionAndLocalScopeToVariable(tmpVar);
                tmpVar.Type = GenCommon.eDBType.VARCHAR;
                tmpVar.Length = 2048;
                tmpVar.Description = "Error Message";
                yield return new FormVariable(errorMsg.NameNoAmp, tmpVar);
            }

            tmpVar = CreateVariable();
            VariableDefinition excelFileName = ExcelFileName.Value;
            excelFileName.TransactionAndLocalScopeToVariable(tmpVar);
            tmpVar.Type = GenCommon.eDBType.VARCHAR;
            tmpVar.Length = 255;
            // The description comes from SetDefaultDescription, unlike the fixed strings used for
            // the other variables.
            tmpVar.SetDefaultDescription();
            yield return new FormVariable(excelFileName.NameNoAmp, tmpVar);
            #endregion

            // Either condition on its own is enough. For example, order-by security can be on
            // while order-by is hidden, and the selected-order variable is still generated.
            if (((IGrid)this).IsOrderByVisible || ((IGrid)this).IsOrderBySecurityEnabled)
            {
                tmpVar = CreateVariable();
                VariableDefinition selectedOrderBy = SelectedOrderBy.Value;
                selectedOrderBy.ToVariable(tmpVar);
                tmpVar.Type = GenCommon.eDBType.LONGVARCHAR;
                tmpVar.Description = "Selected Order By";
                yield return new FormVariable(selectedOrderBy.NameNoAmp, tmpVar);
            }

            // The setting is nullable, and a null value counts as off, so the totals variables are
            // skipped unless it is explicitly true.
            if (IncludeGridTotalsUI.HasValue && IncludeGridTotalsUI.Value)
            {
                tmpVar = CreateVariable();
                VariableDefinition gridTotal = GridTotal.Value;
                gridTotal.ToVariable(tmpVar);
                // A single-character variable. GridTotals below is its collection counterpart, and
                // the two are always generated together.
                tmpVar.Type = GenCommon.eDBType.CHARACTER;
                tmpVar.Length = 1;
                tmpVar.Description = "GridTotal";
                yield return new FormVariable(gridTotal.NameNoAmp, tmpVar);

                tmpVar = CreateVariable();
                VariableDefinition gridTotals = GridTotals.Value;
                gridTotals.ToVariable(tmpVar);
                tmpVar.Type = GenCommon.eDBType.SDT_COLLECTION;
                tmpVar.Description = "Grid Totals";
                tmpVar.Source = "Collection(GridTotal)";
                yield return new FormVariable(gridTotals.NameNoAmp, tmpVar);
            }

            // A plain boolean flag, so there is no null case to handle here.
            if (IncludeFreezeColumnTitlesUI)
            {
                tmpVar = CreateVariable();
                VariableDefinition freezeColumnTitles = FreezeColumnTitles.Value;
                freezeColumnTitles.ToVariable(tmpVar);
                tmpVar.Type = GenCommon.eDBType.BOOLEAN;
                tmpVar.Description = "Freeze column titles";
                yield return new FormVariable(freezeColumnTitles.NameNoAmp, tmpVar);
            }
        }
        #endregion Variables Generators

        #region IGenerate Methods

        // Default columns always come first. The runtime-selectable columns are added only when
        // both checks below pass, and in that case they follow the order of the grid's column
        // children rather than the order of the returned lists.
        IEnumerable<ICustomizableColumn> IGridColumnCustomizable.GetValidColumns()
        {
            GridNode gNode = this;
            IEnumerable<AttributeNode> attNames;
            IEnumerable<VariableNode> varNames;
            IEnumerable<SDTVariableNode> sdts;

            foreach (ICustomizableColumn column in gNode.GetDefaultCustomizableColumns())
                yield return column;

            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection runs only when
            // runtime column selection is allowed. Its out lists are read only inside this block,
            // after it has returned true.
            if (gNode.GetAllowRuntimeColumnSelectionValue() && gNode.ShouldGenerateRuntimeColumnSelection(out attNames, out varNames, out sdts))
            {
                // Children that are not attribute, variable or SDT variable nodes fall through
                // every branch and are skipped.
                foreach (BaseDesignerNode child in gNode.GetChildByType<GridColumnsNode>().Children)
                {
                    // Each branch tests the node type and then membership in that type's list, so
                    // a child is yielded at most once in this loop even if it could match more
                    // than one test.
                    if (child is AttributeNode && attNames.Contains((child as AttributeNode)))
                        yield return child as AttributeNode;
                    else if (child is VariableNode && varNames.Contains((child as VariableNode)))
                        yield return child as VariableNode;
                    else if (child is SDTVariableNode && sdts.Contains((child as SDTVariableNode)))
                        yield return child as SDTVariableNode;
                }
            }
        }

        // Also marked NoInlining. The returned bool is the one Complete gives after the two steps
        // have been queued.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool IGenerateObject.GenerateObject()
        {
            // Inner-variable collection starts from this grid node, so the chain works on
            // variables at or below this node's level.
            return GetPatternHelper()
                .AddAdaptChartForEachVariable()
                .AddInnerVariablesInsideLevel(start: this)
                .Complete();
        }

        #endregion

    }
}
