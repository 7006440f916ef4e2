/*
 * Declares a grid node for the web panel builder. Its class-level attributes list the events,
 * subroutines, controls and variables that belong to the grid, and their form names are written as
 * templates holding the {InternalName} placeholder. The member shown, EnumerateVariables, walks
 * the grid's variable nodes and turns each typed one into a VariableDefinition. It then adds one
 * VARCHAR variable for the sort order when the grid has orders. Results are produced lazily, so
 * the grid's variables and its HasOrders flag are read when a caller iterates, not when the method
 * is called.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
using VariableDefinition = LanviRa.Utils.VariableDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Defines the Grid Node.
    /// </summary>
    [NodeDefinition(
        "Grid",
        false,
        "Grid",
        InternalNameVisible = true,
        InternalNameDescription = "Name",
		CaptionProperties = "InternalName:GridSDT:LevelGridSDT",
        ManagesChildrenSet = true)]
    [MethodDef(name: "ExportEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: "'Export_{InternalName}'", generateCode: true)]
    [ControlDef(
        "ExportControl",
        ControlType_Enum.Control,
        ControlVisibilityType_Enum.Private,
        "Export_{InternalName}",
        false)]
    [VariableDef(
        name: "GridMetadata",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "GridMetadata_{InternalName}",
        generateCode: true)]
    [VariableDef(
        name: "GridMetadataColumn",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "GridMetadataColumn_{InternalName}",
        generateCode: true)]
    [VariableDef(name: "ErrorMesasge", visibility: VariableVisibilityType_Enum.Private, formName: "ExcelErr_{InternalName}", generateCode: true)]
    [ControlDef(
        "OrderByUC",
        ControlType_Enum.Control,
        ControlVisibilityType_Enum.Private,
        "ExtendedGridUC_{InternalName}",
        false)]
    [MethodDef(name: "OrderByUCClick", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: @"ExtendedGridUC_{InternalName}.OrderByChanged", generateCode: true)]      
    [ControlDef(
        "ExportToCsvControl",
        ControlType_Enum.Control,
        ControlVisibilityType_Enum.Private,
        "ExportToCsv_{InternalName}",
        false)]
    [ControlDef(
          "ColumnFilterSections",
          ControlType_Enum.Control,
          ControlVisibilityType_Enum.Private,
          "ColumnFilterSections_{InternalName}",
          false)]
    [VariableDef(
        name: "GridMetadataColumnGroup",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "GridMetadataColumnGroup_{InternalName}",
        generateCode: true)]
    [VariableDef(
        name: "SelectedColumnOrder",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "SelectedColumnOrder_{InternalName}",
        generateCode: true)]
    [VariableDef(
        name: "GridMetadataActionGroup",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "GridMetadataActionGroup_{InternalName}",
        generateCode: true)]
    [ControlDef(
       "FreezeColumnTitlesControlContainer",
       ControlType_Enum.Control,
       ControlVisibilityType_Enum.Private,
       "FreezeColumnTitlesContainer_{InternalName}",
       false)]
    [VariableDef(
      name: "FreezeColumnTitles",
      visibility: VariableVisibilityType_Enum.Private,
      formName: "FreezeColumnTitles_{InternalName}",
      generateCode: true)]
    [ControlDef(
       "ImportFromCsvCtl",
       ControlType_Enum.Control,
       ControlVisibilityType_Enum.Private,
       "ImportFromCsvControl_{InternalName}",
       false)]
    [MethodDef(name: "ImportFromCsv", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: "'ImportFromCsv_{InternalName}'", generateCode: true)]
    [MethodDef(name: "ExportToCsvEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: "'ExportToCsv_{InternalName}'", generateCode: true)]
    [VariableDef(
         name: "ExcelFileName",
         visibility: VariableVisibilityType_Enum.Private,
         formName: @"ExcelFileName_{InternalName}",
         generateCode: true)]
    [ControlDef(
        "SelectColumns",
        ControlType_Enum.Control,
        ControlVisibilityType_Enum.Private,
        "K2BSelectColumns{InternalName}",
        false)]
    [MethodDef(name: "SelectColumns", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: @"'E_SelectColumns({InternalName})'", generateCode: true)]
    [ControlDef(
        "ExtendedGridUC",
        ControlType_Enum.Control,
        ControlVisibilityType_Enum.Private,
        "ExtendedGridUC_{InternalName}",
        false)]
    [MethodDef(name: "ColumnOrderChanged", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: "ExtendedGridUC_{InternalName}.ColumnOrderChanged", generateCode: true)]
    [VariableDef(
        name: "SelectedOrderBy",
        visibility: VariableVisibilityType_Enum.Private,
        formName: "SelectedOrderBy_{InternalName}",
        generateCode: true)]
    [MethodDef(name: "ApplyGridConfiguration", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Public, source: @"'E_ApplyGridConfiguration({InternalName})'", generateCode: true)]
    [MethodDef(name: "OnLineActivateSubroutine", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Protected, source: @"'U_OnLineActivate({InternalName})'", generateCode: true)]
    [MethodDef(name: "OnLineActivateEvent", type: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, source: "{InternalName}.OnLineActivate", generateCode: true)]
    [MethodDef(name: "HideShowColumns", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Public, source: @"'E_HideShowColumns({InternalName})'", generateCode: true)]
    [VariableDef(
      name: "GridOrder",
      visibility: VariableVisibilityType_Enum.Private,
      formName: @"GridOrder_{InternalName}",
      generateCode: true)]
    [VariableDef(
        name: "GridOrders",
        visibility: VariableVisibilityType_Enum.Private,
        formName: @"GridOrders_{InternalName}",
        generateCode: true)]
    [MethodDef(name: "ApplyFreezeColumnTitles", type: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Public, source: @"'E_ApplyFreezeColumnTitles({InternalName})'", generateCode: true)]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity
        ,IFilterContext
        , ICollectionView
        , IGenerateObject
        , IVariablesDefinitionGenerator
        , IVariablesGenerator
    {
        // Because this is an iterator, nothing runs until enumeration starts, and a caller that
        // enumerates twice reads GridVariables and HasOrders again each time. The sequence may be
        // empty: a grid with no typed variables and no orders yields nothing.
        public IEnumerable<VariableDefinition> EnumerateVariables()
        {
            // The foreach casts each entry of GridVariables to VariableNode, so an entry of any
            // other type throws an InvalidCastException partway through iteration.
            foreach (VariableNode node in this.GridVariables)
            {
                // BasedOn takes precedence: a node with both BasedOn and existing-variable type
                // info is defined from BasedOn only. Nodes that match neither branch are skipped
                // rather than producing an untyped definition, for example one with
                // UseExistingVariable true but TypeInfo null.
                if (node.BasedOn != null)
                {
                    // The type comes from resolving BasedOn against the model of the node's form
                    // designer part. The as-cast means a resolved object that is not an
                    // ITypedObject is passed on as null instead of throwing.
                    yield return new VariableDefinition(node.VariableName, node.BasedOn.GetKBObject(node.FormDesignerPart.Model) as ITypedObject);
                }
                else if (node.UseExistingVariable && node.TypeInfo != null)
                {
                    // Here a direct cast is used, so TypeInfo must implement ITypedObject or
                    // enumeration throws an InvalidCastException at this point.
                    yield return new VariableDefinition(node.VariableName, (ITypedObject)node.TypeInfo);
                }
            }
            // The sort-order variable is emitted once per grid, after all variable nodes, and only
            // when HasOrders is true.
            if (this.HasOrders)
            {
                // The name is obtained through the base class from the fixed id "OrderedBy", so it
                // follows the naming the base class applies to that id rather than being spelled
                // out here. The type is VARCHAR.
                VariableDefinition orderedByVariableDefinition = new VariableDefinition(base.GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR);
                // Description is set explicitly to an empty string so this generated variable
                // carries no description text.
                orderedByVariableDefinition.Description = string.Empty;
                yield return orderedByVariableDefinition;
            }
        }
    }
}
