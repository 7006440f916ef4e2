/*
 * Declares a designer node for a grid and the variable definitions it contributes. Class-level
 * attributes register events, subroutines, controls and variables whose name templates all carry
 * an {InternalName} placeholder, tying each generated name to one grid node.
 * GetVariableDefinitions first walks the grid's own variables, then adds one ordering variable
 * when the grid has orders. The class is partial, so its members and state are shared with other
 * GridNode declarations.
 */
using System.Collections.Generic;

using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Resources;
using LanviRa.Utils;

using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each attribute pairs a logical key with a name template; keys stay fixed while the
    // placeholder makes names per node, e.g. ExportToCsv_{InternalName} for the ExportToCsvEvent
    // key. Several templates are quoted names and others are control.event pairs such as
    // ExtendedGridUC_{InternalName}.ColumnOrderChanged.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true)]
    [CodeParseHelper.MethodDef("SwitchToGridView", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.DesignerOnly, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "K2BSelectColumns{InternalName}", false)]
    [CodeParseHelper.MethodDef("OnLineActivateSubroutine", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [CodeParseHelper.MethodDef("OnLineActivateEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "{InternalName}.OnLineActivate", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "Export_{InternalName}", false)]
    [CodeParseHelper.MethodDef("ApplyGridConfiguration", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [CodeParseHelper.MethodDef("ExportEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'Export_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("OrderByUCClick", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [CodeParseHelper.MethodDef("ImportFromCsv", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'ImportFromCsv_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ExportToCsvEvent", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'ExportToCsv_{InternalName}'", true)]
    [CodeParseHelper.MethodDef("ColumnOrderChanged", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [CodeParseHelper.MethodDef("HideShowColumns", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'E_HideShowColumns({InternalName})'", true)]
    [CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [CodeParseHelper.MethodDef("SelectColumns", CodeParseHelper.MethodType_Enum.Event, CodeParseHelper.MethodVisibilityType_Enum.RefOfProperty, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.RefOfProperty, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.RefOfProperty, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.RefOfProperty, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.RefOfProperty, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.RefOfProperty, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.RefOfProperty, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.RefOfProperty, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.RefOfProperty, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.RefOfProperty, "GridMetadata_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.RefOfProperty, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.RefOfProperty, "ExcelFileName_{InternalName}", true), VariableDef("ErrorMesasge", VariableVisibilityType_Enum.RefOfProperty, "ExcelErr_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // This is an iterator: nothing runs until the caller enumerates it. Each enumeration reads
        // GridVariables and HasOrders afresh, so later edits to the node show up on the next pass.
        // Grid variables always come before the ordering variable.
        public IEnumerable<VariableDefinition> GetVariableDefinitions()
        {
            // The local copy of this is only used to reach the node's own members.
            GridNode gridNode = this;
            // A variable yields at most one definition, and some yield none.
            foreach (VariableNode gridVariable in gridNode.GridVariables)
            {
                // BasedOn wins over TypeInfo: a variable with both set is typed from the model
                // object it is based on. The as cast passes null instead of throwing when that
                // object is not an ITypedObject. A variable with no BasedOn is skipped unless
                // UseExistingVariable is set and TypeInfo is non-null.
                if (gridVariable.BasedOn != null)
                    yield return new VariableDefinition(gridVariable.VariableName, gridVariable.BasedOn.GetKBObject(gridVariable.FormDesignerPart.Model) as ITypedObject);
                else if (gridVariable.UseExistingVariable && gridVariable.TypeInfo != null)
                    yield return new VariableDefinition(gridVariable.VariableName, (ITypedObject)gridVariable.TypeInfo);
            }
            // The ordering variable exists only for grids with orders; without them the sequence
            // holds grid variables alone and may be empty.
            if (gridNode.HasOrders)
            {
                // The name comes from GetVariableNameFromId with the fixed id OrderedBy rather
                // than a literal, so it follows the same naming as the node's other generated
                // variables. The VARCHAR type holds the chosen order value as text.
                VariableDefinition o = new VariableDefinition(gridNode.GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR);
                // The description is set to an empty string explicitly, so the definition never
                // carries a description from elsewhere.
                o.Description = string.Empty;
                yield return o;
            }
        }
    }
}
