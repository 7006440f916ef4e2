/*
 * Declares, through its attributes, the variables, controls and methods that generation creates
 * for a grid node, each named from a pattern containing {InternalName}; this part of the partial
 * class supplies the grid's customizable columns. GetIcustomizableColumns first passes on every
 * column from GetBaseCustomizableColumns. Then, only when runtime column selection is allowed and
 * ShouldGenerateRuntimeColumnSelection agrees and fills three collections of attributes, variables
 * and SDT variables, it walks the children of the GridColumnsNode child. It yields each child that
 * appears in the collection matching its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// Class to manage the grid node
  /// </summary>
#pragma warning disable 
  [VariableDef("GridOrder", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridOrder_{InternalName}", true)]
  [VariableDef("GridOrders", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridOrders_{InternalName}", true)]
  [VariableDef("GridMetadata", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridMetadata_{InternalName}", true)]
  [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridMetadataActionGroup_{InternalName}", true)]
  [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.OnlyIfNotBlank, "FreezeColumnTitles_{InternalName}", true)]
  [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridMetadataColumnGroup_{InternalName}", true)]
  [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.OnlyIfNotBlank, "GridMetadataColumn_{InternalName}", true)]
  [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.OnlyIfNotBlank, "SelectedColumnOrder_{InternalName}", true)]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.OnlyIfNotBlank, "SelectedOrderBy_{InternalName}", true)]
  [VariableDef("ExcelFileName", VariableVisibilityType_Enum.OnlyIfNotBlank, "ExcelFileName_{InternalName}", true)]
  [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.OnlyIfNotBlank, "ExcelErr_{InternalName}", true)]
  [ControlDef("ExportControl", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "Export_{InternalName}", false)]
  [ControlDef("ColumnFilterSections", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "ColumnFilterSections_{InternalName}", false)]
  [ControlDef("ExtendedGridUC", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "ExtendedGridUC_{InternalName}", false)]
  [ControlDef("OrderByUC", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "ExtendedGridUC_{InternalName}", false)]
  [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "FreezeColumnTitlesContainer_{InternalName}", false)]
  [ControlDef("ImportFromCsvCtl", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "ImportFromCsvControl_{InternalName}", false)]
  [ControlDef("SelectColumns", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "SELDAZOSelectColumns{InternalName}", false)]
  [ControlDef("ExportToCsvControl", ControlType_Enum.PrivateContent, ControlVisibilityType_Enum.OnlyIfNotBlank, "ExportToCsv_{InternalName}", false)]
  [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "'E_SelectColumns({InternalName})'", true)]
  [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyIfNotBlank, "'E_HideShowColumns({InternalName})'", true)]
  [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Always, "'U_OnLineActivate({InternalName})'", true)]
  [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "{InternalName}.OnLineActivate", true)]
  [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
  [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
  [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "'Export_{InternalName}'", true)]
  [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyIfNotBlank, "'E_ApplyGridConfiguration({InternalName})'", true)]
  [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.OnlyIfNotBlank, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
  [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
  [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "'ImportFromCsv_{InternalName}'", true)]
  [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.OnlyIfNotBlank, "'ExportToCsv_{InternalName}'", true)]
  [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

#pragma warning restore
  public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
  {
    #region methods

    /// <summary>
    /// To get items selected in the Runtime Feature Settings to generate calculations in code
    /// </summary>
    /// <returns> An attribute enumerator</returns>
    public IEnumerable<ICustomizableColumn> GetIcustomizableColumns()
    {
      // These out locals are assigned only by the ShouldGenerateRuntimeColumnSelection call, and
      // they are read only inside the branch that runs after that call has returned true, so they
      // are always set before use.
      IEnumerable<SDTVariableNode> sdtVariables;
      IEnumerable<AttributeNode> grdAttributes;
      IEnumerable<VariableNode> variables;

      // Base columns are yielded ahead of any grid child. Because this is an iterator, none of
      // this code runs until the caller enumerates the result, and every new enumeration calls
      // these methods again.
      foreach (ICustomizableColumn column in GetBaseCustomizableColumns())
        yield return column;

      // The && short-circuits, so when runtime column selection is not allowed,
      // ShouldGenerateRuntimeColumnSelection is never called and no grid children are considered.
      // Children are visited in their stored order, so the extra columns follow the order in which
      // they sit under the columns node.
      if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out grdAttributes, out variables, out sdtVariables))
        foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
        {
          // Each child is checked by type in a fixed order: attribute, then variable, then SDT
          // variable. It is yielded only if the collection for that type contains it, which LINQ
          // Contains finds by a linear equality scan. A child of another type, or one missing from
          // its collection, is skipped. For example, with children [A1 attribute, V1 variable, A2
          // attribute], grdAttributes = {A2} and variables = {V1}, the loop yields V1 and then A2.
          if (child is AttributeNode && grdAttributes.Contains(child as AttributeNode))
            yield return child as AttributeNode;
          else if (child is VariableNode && variables.Contains(child as VariableNode))
            yield return child as VariableNode;
          else if (child is SDTVariableNode && sdtVariables.Contains(child as SDTVariableNode))
            yield return child as SDTVariableNode;
        }
    }

    #endregion methods
  }
}
