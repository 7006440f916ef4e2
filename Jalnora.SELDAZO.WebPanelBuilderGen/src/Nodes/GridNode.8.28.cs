/*
 * Extends the partial GridNode class. The attributes declare the private variables, layout
 * controls and subroutines or events generated for a grid, each named from a pattern containing
 * {InternalName}. GetCustomizableColumns builds the list of columns a user can customize: columns
 * that cannot be hidden come first, then hideable ones when runtime column selection is on.
 * Export_Subrutines_Generator exposes the export generator as a sequence of generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Generator;
using System.CodeDom;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.HtmlEditorLight;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.HtmlEditorLight;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using SELDAZO.Packages.Editors.UI;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name pattern in these attributes includes {InternalName}, which ties each generated
	// variable, control and method to this grid node.
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.LayoutItem, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
        // Lazy iterator, so nothing is computed until a caller enumerates it, and each enumeration
        // reads the grid's current settings and children again. The result is ordered with
        // non-hideable columns first, then hideable columns in the order they appear under the
        // GridColumnsNode child.
        public IEnumerable<ICustomizableColumn> GetCustomizableColumns()
        {
            // The local alias only names the current node; all calls below go to this instance.
            GridNode grid = this;

            foreach (ICustomizableColumn column in grid.GetNonHideableColumns())
            {
                yield return column;
            }

            // When runtime column selection is off, the caller receives only the non-hideable
            // columns yielded above.
            if (grid.GetAllowRuntimeColumnSelectionValue())
            {
                // The three out collections serve only as membership filters. A hideable column
                // that is not a child of the GridColumnsNode is never yielded, because the loop
                // below drives the output.
                grid.GetHideableColumns(out var hideableAttributes, out var hideableVariables, out var hideableSdtVariables);

                // Walking the designer children rather than the sets keeps columns in their
                // designer order.
                foreach (BaseDesignerNode node in grid.GetChildByType<GridColumnsNode>().Children)
                {
                    // The type checks run in this order, and a node matching none of the three
                    // branches, or absent from its matching set, is skipped.
                    if (node is AttributeNode && hideableAttributes.Contains(node as AttributeNode))
                        yield return node as AttributeNode;
                    else if (node is VariableNode && hideableVariables.Contains(node as VariableNode))
                        yield return node as VariableNode;
                    else if (node is SDTVariableNode && hideableSdtVariables.Contains(node as SDTVariableNode))
                        yield return node as SDTVariableNode;
                }
            }
        }

        // A deferred single-item sequence, so ExportGenerator is read when the sequence is
        // enumerated, not when this method is called.
        IEnumerable<IObjectGenerator> Export_Subrutines_Generator()
        {
		yield return  ExportGenerator;
        }

    }

}
