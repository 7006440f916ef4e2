/*
 * Enumerates the columns a grid node exposes for customization. It belongs to a partial grid node
 * class whose attributes declare the controls, methods and variables a grid contributes. The
 * enumerator first yields every standard column. Then, only when runtime column selection is both
 * allowed and chosen for generation, it adds the qualifying children of the grid's columns node.
 * Results are produced lazily, so the helper calls run only as the caller iterates.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.Common;
using LanviRa.Utils;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.WCAG.WebComponentsGenerators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attribute list declares each control, method and variable the grid contributes, with its
    // kind and visibility. Every name template embeds the {InternalName} placeholder, tying the
    // declared names to this grid's internal name. NodeDefinition also marks the node as managing
    // its own children set and makes its internal name visible, described as Name and used as the
    // caption property.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        ManagesChildrenSet = true, InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("SelectColumns", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InAllForms, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InLocalForm, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InLocalForm, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InLocalForm, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InLocalForm, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.InBothForms, "'ToggleContentView_{InternalName}'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.InLocalForm, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.InLocalForm, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.InLocalForm, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.InLocalForm, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InLocalForm, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InLocalForm, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InLocalForm, "SelectedOrderBy_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Order, ControlVisibilityType_Enum.InPageBeforePageEndEvents, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.InLocalForm, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.InLocalForm, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InLocalForm, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InLocalForm, "ExcelErr_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Columns enumeration
        // Despite its name this is an iterator method returning a sequence. Callers get standard
        // columns first, then selectable children in the order they sit under the columns node.
        // The condition below is evaluated only after all standard columns have been consumed.
        // Because && short-circuits, ShouldGenerateRuntimeColumnSelection and its three out lists
        // are never computed when GetAllowRuntimeColumnSelectionValue returns false.
        public IEnumerable<ICustomizableColumn> GetEnumerator()
        {
            // Standard columns are yielded unconditionally, so when runtime column selection is
            // off or not generated, the result holds only these.
            foreach (ICustomizableColumn column in GetStandardColumns())
                yield return column;

            // Grids: display control to select which columns are to be displayed
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var dynamicColumns, out var conditionalLabels, out var allVariables))
            {
                // Children are filtered by type and by membership in the matching out list.
                // AttributeNodes are checked against dynamicColumns, VariableNodes against
                // conditionalLabels, and SDTVariableNodes against allVariables. Children of any
                // other type, or missing from their list, are skipped.
                foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
                {
                    // Each child is yielded at most once per pass. The first branch whose type
                    // test and list membership both hold wins, and a child failing a branch falls
                    // through to the next check.
                    if (child is AttributeNode && dynamicColumns.Contains(child as AttributeNode))
                    {
                        yield return child as AttributeNode;
                    }
                    else if (child is VariableNode && conditionalLabels.Contains(child as VariableNode))
                    {
                        yield return child as VariableNode;
                    }
                    else if (child is SDTVariableNode && allVariables.Contains(child as SDTVariableNode))
                    {
                        // A child matching none of the three branches produces nothing, so the
                        // runtime-selectable part of the sequence may be empty even when the
                        // condition above held.
                        yield return child as SDTVariableNode;
                    }
                }
            }
        }
        #endregion
    }
}
