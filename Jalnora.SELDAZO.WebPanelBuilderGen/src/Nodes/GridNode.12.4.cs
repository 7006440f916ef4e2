/*
 * Builds the list of columns a user can customise on a generated grid. The class is declared
 * partial and marked with attributes that register it as a node named "Grid" and declare the
 * events, subroutines, controls and variables it produces. GetCustomizableColumns is a lazy
 * iterator: it first passes on the columns from GetBaseCustomizableColumns. Then, only when
 * runtime column selection is both enabled and reported as needed, it adds grid columns. Those
 * columns follow the order of the grid's column node and are kept only if they appear in the
 * collections that ShouldGenerateRuntimeColumnSelection hands back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common;
using System.Windows.Forms;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Source;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Controls;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ImportExport;
using Jalnora.SELDAZO.Common.BE;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helper;
using Jalnora.Common;
using Jalnora.Common.Framework.UndoRedo;
using System.Drawing.Design;
using LanviRa.UIControls.CategoryProperty;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Common.Services;
using Jalnora.SELDAZO.Common.Categories;
using Jalnora.SELDAZO.Common.Params;
using Jalnora.SELDAZO.Common.WEB;
using Jalnora.Udm.Framework;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.GroupPropertiesSchema;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.Common.ActionHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each method, control and variable name below contains the {InternalName} placeholder, so
    // every declared member carries the grid's internal name. The ExtendedGridUC and OrderByUC
    // control definitions use the same name template, ExtendedGridUC_{InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName),
        ManagesChildrenSet=true)]

    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "'Export_{InternalName}'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride,"{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateOverride, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]

    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicOverride, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicOverride, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicOverride, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicOverride, "'ExportToCsv_{InternalName}'", true)]

    [ControlDef("ExportControl", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Pnl, ControlVisibilityType_Enum.PublicOverride, "ColumnFilterSections_{InternalName}", false)]

    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PublicOverride, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.PublicOverride, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.PublicOverride, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.PublicOverride, "GridMetadataColumn_{InternalName}", true)]

    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.PublicOverride, "GridMetadataActionGroup_{InternalName}", true)]

    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicOverride, "GridOrder_{InternalName}", true)]

    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicOverride, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.PublicOverride, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicOverride, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicOverride, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicOverride, "ExcelErr_{InternalName}", true)]

    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Nothing in the body runs until the caller enumerates the result, and each new
        // enumeration re-reads the property value and the column children. Base columns always
        // come out ahead of any runtime-selectable ones.
        public IEnumerable<ICustomizableColumn> GetCustomizableColumns()
        {
            // The base columns are yielded unfiltered and in the order the base method gives them,
            // before any runtime-selection check is made.
            foreach (ICustomizableColumn column in GetBaseCustomizableColumns())
                yield return column;

            // These three collections are left unassigned here. They get values only from the out
            // parameters below, and they are read only inside the if, so they are never used
            // unassigned.
            IEnumerable<AttributeNode> attributes;
            // Holds the variable columns that the selection check reports, used to filter
            // VariableNode children below.
            IEnumerable<VariableNode> variables;
            // Holds the SDT variable columns that the selection check reports, used to filter
            // SDTVariableNode children below.
            IEnumerable<SDTVariableNode> sdts;
            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection is called only when
            // AllowRuntimeColumnSelection is true. When either test fails, the iterator ends after
            // the base columns.
            if (this.GetAllowRuntimeColumnSelectionValue() && this.ShouldGenerateRuntimeColumnSelection(out attributes, out variables, out sdts))
            {
                // The loop walks the children of the grid's columns node rather than the out
                // collections, so the output keeps the grid's column order.
                foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
                {
                    // A child is yielded only when its node type matches and the matching
                    // collection contains it; all other children are skipped. For example, with
                    // children attribute A, variable V and attribute B, where attributes holds
                    // only A and variables holds V, the loop yields A and then V, and drops B.
                    if (child is AttributeNode && attributes.Contains(child as AttributeNode))
                        yield return child as AttributeNode;
                    else if (child is VariableNode && variables.Contains(child as VariableNode))
                        yield return child as VariableNode;
                    else if (child is SDTVariableNode && sdts.Contains(child as SDTVariableNode))
                        yield return child as SDTVariableNode;
                }
            }
        }
    }
}
