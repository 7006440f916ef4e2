/*
 * Describes a grid node for a web panel builder. Its attributes name the events, subroutines,
 * controls and variables generated for the grid, each from a name template containing the
 * {InternalName} placeholder. It also lists the grid's customizable columns: the standard ones
 * first, then any columns offered for runtime column selection. That list is built lazily, on each
 * enumeration, from the node's current children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, ControlDef and VariableDef pairs a key with a kind, a visibility and a name
	// template. OrderByUC and ExtendedGridUC share the template ExtendedGridUC_{InternalName}, so
	// both keys give one control name. Templates with a dot, such as
	// ExtendedGridUC_{InternalName}.OrderByChanged, name an event of that control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription = "Name", CaptionProperties = "InternalName" , ManagesChildrenSet=true )]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)] 
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)] 
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)] 
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration" , MethodType_Enum.Subroutine , MethodVisibilityType_Enum.Private , "'E_ApplyGridConfiguration({InternalName})'", true)] 
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected , "'ToggleContentView_{InternalName}'" , true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[VariableDef("GridMetadataActionGroup" , VariableVisibilityType_Enum.Public , "GridMetadataActionGroup_{InternalName}" , true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridMetadataColumnGroup" , VariableVisibilityType_Enum.Public , "GridMetadataColumnGroup_{InternalName}" , true)]
	[VariableDef("GridMetadataColumn" , VariableVisibilityType_Enum.Public , "GridMetadataColumn_{InternalName}" , true)]
	[VariableDef("GridOrders" , VariableVisibilityType_Enum.Public , "GridOrders_{InternalName}" , true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrder" , VariableVisibilityType_Enum.Public , "GridOrder_{InternalName}" , true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata" , VariableVisibilityType_Enum.Public , "GridMetadata_{InternalName}" , true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("ExcelFileName" , VariableVisibilityType_Enum.Public , "ExcelFileName_{InternalName}" , true)]
	[VariableDef("ErrorMesasge" , VariableVisibilityType_Enum.Public , "ExcelErr_{InternalName}" , true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Explicit interface implementation, so it is reachable only through an
        // ICustomizableColumnsContainer reference. As an iterator, its body runs again on every
        // enumeration and reflects the node's children at that moment.
        IEnumerable<ICustomizableColumn> ICustomizableColumnsContainer.Columns
        {
            get
            {
                // Columns from GetCustomizableColumns come first, so callers see them ahead of any
                // runtime-selectable columns.
                foreach (var column in GetCustomizableColumns())
                    yield return column;

                // The && short-circuits, so ShouldGenerateRuntimeColumnSelection is only called
                // when runtime column selection is allowed. Its three out lists are read only when
                // it also returns true.
                if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var attributes, out var sdts, out var vars))
                {
                    // Walks the children of the GridColumnsNode child in their stored order,
                    // keeping each child's position in the output.
                    foreach (var column in this.GetChildByType<GridColumnsNode>().Children)
                    {
                        // Each `as` gives null for a child of another type, so each test can only
                        // match a child of the named node type found in that list. For example, an
                        // AttributeNode child that appears in attributes is yielded, while the
                        // same child listed only in sdts is skipped. Matched children are cast
                        // directly, so one that does not implement ICustomizableColumn throws
                        // InvalidCastException during enumeration.
                        if (attributes.Contains(column as AttributeNode) ||
                        sdts.Contains(column as VariableNode)||
                        vars.Contains(column as SDTVariableNode))
                            yield return (ICustomizableColumn)column;
                    }
                }
            }
        }

        // The parameterless constructor has an empty body, so the node starts with the defaults
        // set by its base class and field initializers.
        public GridNode() { }
	}
}
