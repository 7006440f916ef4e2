/*
 * Declares, through attributes on the partial GridNode class, the section controls, private
 * variables and event or subroutine methods a grid contributes, each with a name template that
 * embeds the node's {InternalName}. It also supplies the columns a user may customize at run time.
 * GetCustomizableColumns is a lazy iterator. It first passes through the extra columns from
 * GetAdditionalCustomizableColumns. Then, only when runtime column selection is allowed and
 * ShouldGenerateRuntimeColumnSelection returns true, it yields the grid's own columns that appear
 * in the collections that call fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIActions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef pairs a logical control name with a name template; all ten section controls
    // declared on this class use ControlVisibilityType_Enum.Required.
    [ControlDef("ColumnFilterSections", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "OrderByUC_{InternalName}", false)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExportControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Required, "Export_{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        // Because this is an iterator, no work happens until it is enumerated, and every new
        // enumeration calls GetAdditionalCustomizableColumns and
        // ShouldGenerateRuntimeColumnSelection again.
        public IEnumerable<ICustomizableColumn> GetCustomizableColumns()
        {
            // Extra columns are yielded first and regardless of the runtime-selection setting, so
            // callers still get them when that setting is off.
            foreach (ICustomizableColumn customizableColumn in GetAdditionalCustomizableColumns())
            {
                yield return customizableColumn;
            }

            // With runtime column selection disabled, the sequence ends after the extra columns
            // and the grid's own columns are never examined.
            if (!this.GetAllowRuntimeColumnSelectionValue())
            {
                yield break;
            }

            // These three collections are filled by ShouldGenerateRuntimeColumnSelection and act
            // as allow-lists for attribute, variable and SDT variable columns respectively.
            IEnumerable<AttributeNode> attributesInDescriptions;
            IEnumerable<VariableNode> variablesInDescriptions;
            IEnumerable<SDTVariableNode> sdtVariablesInDescriptions;

            // A false result means the grid's own columns are all left out, even though runtime
            // selection is allowed.
            if (ShouldGenerateRuntimeColumnSelection(out attributesInDescriptions, out variablesInDescriptions, out sdtVariablesInDescriptions))
            {
                // Output keeps the child order of the GridColumnsNode. For example, children [A,
                // V, S] where attribute A and SDT variable S are in their lists but variable V is
                // not yield the extra columns, then A, then S.
                foreach (var gridColumn in GetChildByType<GridColumnsNode>().Children)
                {
                    // The branches are tried in order and each column is checked only against the
                    // collection for its own node type. A child that matches none of the three
                    // types, or is missing from its list, is skipped without error.
                    if (gridColumn is AttributeNode && attributesInDescriptions.Contains(gridColumn as AttributeNode))
                    {
                        // The cast cannot yield null here, because the is check just above has
                        // confirmed the node's type.
                        yield return gridColumn as AttributeNode;
                    }
                    else if (gridColumn is VariableNode && variablesInDescriptions.Contains(gridColumn as VariableNode))
                    {
                        // Variable columns qualify only through variablesInDescriptions, never
                        // through the attribute or SDT lists.
                        yield return gridColumn as VariableNode;
                    }
                    else if (gridColumn is SDTVariableNode && sdtVariablesInDescriptions.Contains(gridColumn as SDTVariableNode))
                    {
                        // SDT variable columns are checked last, so a node that also passed an
                        // earlier type test would already have been handled by that branch.
                        yield return gridColumn as SDTVariableNode;
                    }
                }
            }
        }
    }
}
