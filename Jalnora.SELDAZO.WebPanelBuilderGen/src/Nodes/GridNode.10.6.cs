/*
 * Describes the grid node of the web panel designer. The class attributes declare the grid's
 * events, subroutines, controls and private variables, with each name built from a template
 * containing {InternalName}. GetCustomizableColumns lazily combines two sources of columns. It
 * yields the fixed customizable columns first. It then adds, only when runtime column selection is
 * both allowed and warranted, those child column nodes that ShouldGenerateRuntimeColumnSelection
 * reports as selectable.
 */
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.ADTDefinition;
using Jalnora.SELDAZO.Common.SecurityHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Services.Extras;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using System;
using Jalnora.SELDAZO.ObjectDesigner.UI.Attributes;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Packages.Editors.UI.EditorParts;
using Artech.Common.Framework.IO;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every event, subroutine, control and variable name in these attributes contains
    // {InternalName}, so two grids on the same panel get distinct generated names. The MethodDef
    // entries vary in visibility: most are ObjSubTypeSpecific, OnLineActivateSubroutine is
    // Internal, and SwitchToGridView is Public.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'Export_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjSubTypeSpecific, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.StructControl, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // This is an iterator, so none of its checks run until the result is enumerated, and they
        // run again on every enumeration. Its output has two parts in a fixed order: all fixed
        // customizable columns, then the runtime-selectable column nodes in the order they appear
        // under the grid's columns node.
        public IEnumerable<ICustomizableColumn> GetCustomizableColumns()
        {
            // The fixed columns always come first and are yielded regardless of the runtime column
            // selection setting, so a grid without runtime selection still returns them.
            foreach (ICustomizableColumn column in GetFixedCustomizableColumns())
                yield return column;

            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection is called only when
            // runtime column selection is allowed. Its three out sets are read only inside this
            // block, after the call has run. If either condition is false, the method ends after
            // the fixed columns.
            if (GetAllowRuntimeColumnSelectionValue()
                && ShouldGenerateRuntimeColumnSelection(out var selectableAttributes, out var selectableVariables, out var selectableSdtVariables))
            {
                // The loop walks the children of the GridColumnsNode rather than the three
                // selectable sets. As a result, the output order follows the child order of the
                // columns node. Child nodes that appear in none of the sets are skipped.
                foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
                {
                    // Each child is tested by its runtime type and then checked for membership in
                    // the set for that type. For example, a VariableNode is yielded only if
                    // selectableVariables contains it. Because the tests form an else-if chain, a
                    // child can be yielded at most once per enumeration. A child that matches none
                    // of the three node types is skipped silently.
                    if (node is AttributeNode && selectableAttributes.Contains(node as AttributeNode))
                        yield return node as AttributeNode;
                    else if (node is VariableNode && selectableVariables.Contains(node as VariableNode))
                        yield return node as VariableNode;
                    else if (node is SDTVariableNode && selectableSdtVariables.Contains(node as SDTVariableNode))
                        yield return node as SDTVariableNode;
                }
            }
        }
    }
}
