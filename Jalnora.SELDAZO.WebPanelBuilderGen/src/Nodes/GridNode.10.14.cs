/*
 * Describes a grid element of a web panel design model. The class attributes declare the events,
 * subroutines, variables and controls tied to the grid, and each generated name takes the grid's
 * InternalName. The class supplies the typed variables the grid needs through IVariablesGenerator.
 * It answers IGrid queries by passing them to its own properties and helpers. It also matches
 * column filters to grid columns and lists the standard actions it covers for security.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Executable;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types.Converters;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Editors.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Source.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Source.Outliner;
using Jalnora.SELDAZO.ObjectDesigner.DynamicObjects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every template below holds the {InternalName} placeholder, so two grids in the same panel
    // get separate event, variable, control and subroutine names. For example, a grid named Orders
    // gets a variable named GridTotal_Orders.
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("OverflowMenuUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
    {
        #region IVariablesGenerator Members


        // Works as a lazy iterator, so no definition is built until a caller enumerates the
        // result. Each grid variable produces at most one definition.
        IEnumerable<VariableDefinition> IVariablesGenerator.GetVariables()
        {
            // Checks for a BasedOn reference before anything else, so a node that has both a
            // reference and TypeInfo takes its type from the referenced object.
            foreach (VariableNode variableNode in this.GridVariables)
            {
                // The referenced object is resolved in the node's own form designer model. The
                // "as" cast gives a null type when that object is not an ITypedObject, and the
                // definition is still returned. A node with no reference is included only if it
                // reuses an existing variable and has TypeInfo; any other node is skipped.
                if (variableNode.BasedOn != null)
                    yield return new VariableDefinition(variableNode.VariableName, variableNode.BasedOn.GetKBObject(variableNode.FormDesignerPart.Model) as ITypedObject);
                else if (variableNode.UseExistingVariable && variableNode.TypeInfo != null)
                    yield return new VariableDefinition(variableNode.VariableName, variableNode.TypeInfo);
            }
            // Adds one more SMALLINT variable, named from the "OrderedBy" id with an empty
            // description, but only when the grid has orders. A grid without orders produces no
            // such variable.
            if (this.HasOrders)
                yield return new VariableDefinition(this.GetVariableNameFromId("OrderedBy"), eDBType.SMALLINT) { Description = string.Empty };
        }

        #endregion
        #region IGrid Members
        // The IGrid members are explicit interface implementations that only pass the call to the
        // grid's own members, so callers get the same values either way.
        bool IGrid.HasOrders
        {
            get { return this.HasOrders; }
        }
        bool IGrid.HasButtonExport
        {
            get { return this.HasButtonExport; }
        }
        bool IGrid.HasButtonImportCSV
        {
            get { return this.HasButtonImportCSV; }
        }
        string IGrid.ExportFileName
        {
            get { return this.ExportFileName; }
        }
        GridType IGrid.ExceedingQuantity
        {
            get { return this.ExceedingQuantity; }
        }
        // Count() walks the whole filter sequence just to test that it is not empty. The result is
        // true as soon as there is at least one column filter.
        bool IGrid.HasColumnFilters
        {
            get { return this.GetColumnFilters().Count() > 0; }
        }

        // Passes the order variables straight through from GetOrders.
        IEnumerable<VariableDefinition> IGrid.EnumOrders()
        {
            return GetOrders();
        }


        IEnumerable<IGridColumnFilter> IGrid.EnumColumnFilters()
        {
            return this.GetColumnFilters();
        }

        // Order options come from GetGridOrders, which is separate from the variable-based list
        // that EnumOrders returns.
        IEnumerable<OrderOption> IGrid.EnumGridOrders()
        {
            return this.GetGridOrders();
        }



        #endregion

        #region GetColumnFiltersForColumn
        // Keeps the column filters whose BasedOnAtt equals the item's Attribute, compared with ==.
        // The query is deferred, so a null gridItem or a ColumnFilter that is not a VariableNode
        // only throws when the result is enumerated. A column with no matching filter gives an
        // empty sequence.
        public IEnumerable<VariableNode> GetColumnFiltersForColumn(IGridItem gridItem)
        {
            return (from n in this.GetColumnFilters() where n.BasedOnAtt == gridItem.Attribute select (VariableNode)n.ColumnFilter);
        }
        #endregion

        #region IStandardActionsSecurity Members

        // Builds a new array on each call. It names five actions: add, update, delete, display and
        // select.
        IEnumerable<string> IStandardActionsSecurity.GetHandledStandardActions()
        {
            return new string[] { GxActions.ACTION_ADD, GxActions.ACTION_UPDATE, GxActions.ACTION_DELETE, GxActions.ACTION_DISPLAY, GxActions.ACTION_SELECT };
        }

        #endregion
    }
}
