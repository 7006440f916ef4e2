/*
 * Declares through attributes the variables, controls, subroutines and events a grid node adds to
 * a generated web panel, each named by a template containing the node's internal name. It also
 * exposes the grid's columns and its variable generators through two interfaces. Column
 * enumeration first returns the columns from GetCustomizableColumns. When runtime column selection
 * is allowed, it then adds the hideable attribute, variable and SDT variable columns found among
 * the GridColumnsNode children. Both interface members are iterators, so their work runs only
 * while a caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Framework.Storage;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Common.Framework.Commands;
using System.Windows.Forms;
using Artech.Common.Framework.Design;
using Artech.Genexus.Common;
using Artech.Common.Framework.TypeConverters;
using Artech.Genexus.Common.Parts.Procedure;
using Artech.Common.Controls;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Helpers.Structures;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Design;
using Jalnora.SELDAZO.Common.Design.Patterns;
using Artech.GXplorer.Common.Searches;
using Jalnora.SELDAZO.Common.Assistants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template embeds {InternalName}, so every grid node gets its own names; with an
    // internal name of Orders the templates read GridTotal_Orders, ExcelErr_Orders,
    // OrderByUC_Orders.OrderByChanged and Orders.OnLineActivate.
    [VariableDef("GridTotal", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "ColumnFilterSections_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InvisibleWithPlaceholder, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "Export_{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InvisibleWithPlaceholder, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleWithPlaceholder, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleWithPlaceholder, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleWithPlaceholder, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "GridFiltersUC_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InvisibleWithPlaceholder, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.InvisibleWithPlaceholder, "SELDAZOSelectColumns{InternalName}", false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
        #region IGrid
        // Output order is fixed: customizable columns first, then any hideable columns, so callers
        // see both kinds in one sequence.
        IEnumerable<ICustomizableColumn> IGrid.GetAllCustomizableColumns()
        {
            foreach (ICustomizableColumn column in this.GetCustomizableColumns())
                yield return column;

            // With runtime column selection off, enumeration ends after the customizable columns,
            // and GetHideableColumns is never called.
            if (!this.GetAllowRuntimeColumnSelectionValue())
                yield break;

            IEnumerable<AttributeNode> source;
            IEnumerable<VariableNode> variableNodes;
            IEnumerable<SDTVariableNode> sdtVariableNodes;
            // The three out sequences serve only as membership sets for the loop below, one per
            // column kind.
            this.GetHideableColumns(out source, out variableNodes, out sdtVariableNodes);
            // Walking the GridColumnsNode children instead of the three sets makes the output
            // follow the designer's column order and limits it to columns placed under that node;
            // children of any other type are skipped.
            foreach (BaseDesignerNode baseDesignerNode in this.GetChildByType<GridColumnsNode>().Children)
            {
                // The first type test that matches decides which set is searched, so a
                // VariableNode child, for example, is returned only if variableNodes contains it,
                // and a child absent from its set is left out.
                if (baseDesignerNode is AttributeNode && source.Contains(baseDesignerNode as AttributeNode))
                    yield return baseDesignerNode as AttributeNode;
                else if (baseDesignerNode is VariableNode && variableNodes.Contains(baseDesignerNode as VariableNode))
                    yield return baseDesignerNode as VariableNode;
                else if (baseDesignerNode is SDTVariableNode && sdtVariableNodes.Contains(baseDesignerNode as SDTVariableNode))
                    yield return baseDesignerNode as SDTVariableNode;
            }
        }
        #endregion

        #region IVariablesGeneretor
        // Supplies the generators that contribute variables for this node; the sequence holds
        // exactly one element.
        IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.IObjectGenerator> IVariablesGenerator.VariablesGenerators
        {
            get
            {
                // Because the getter is an iterator, ExportGenerator is read each time the
                // sequence is enumerated, not when the property is first accessed.
                yield return ExportGenerator;
            }
        }

        #endregion

    }
}
