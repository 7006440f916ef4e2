/*
 * Declares GridNode, a designer node for a grid element. Its class attributes name the
 * subroutines, events, variables and controls tied to the grid, and each name template includes
 * the {InternalName} placeholder. The node inherits most behaviour from BaseGridNode and adds two
 * things. It answers the standard-action security request through the base event-action helper. It
 * also extends the list of customizable columns with the runtime-selectable columns found under
 * its GridColumnsNode child, in the order those children appear.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Interop;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Resources;

    // In the NodeDefinition, ManagesChildrenSet is true and the caption comes from InternalName.
    // Every MethodDef, VariableDef and ControlDef template below includes {InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjectInterface, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "{InternalName}.OnLineActivate", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjectImpl, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.ObjectImpl, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ObjectImpl, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ObjectImpl, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ObjectImpl, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ObjectImpl, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.ObjectImpl, "ExcelFileName_{InternalName}", true)]

    //METHOD
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjectImpl, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "'Export_{InternalName}'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ObjectImpl, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "'ImportFromCsv_{InternalName}'", true)]

    // CONTROL
    [ControlDef("ExtendedGridUC", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "Export_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.GXDesignControl, ControlVisibilityType_Enum.ObjectImpl, "ImportFromCsvControl_{InternalName}", false)]

    //VARIBALE
    [VariableDef("GridOrder", VariableVisibilityType_Enum.ObjectImpl, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ObjectImpl, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ObjectImpl, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ObjectImpl, "FreezeColumnTitles_{InternalName}", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectImpl, "'ExportToCsv_{InternalName}'", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ObjectImpl, "ExcelErr_{InternalName}", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.ObjectInterface | MethodVisibilityType_Enum.ObjectImpl, "'ToggleContentView_{InternalName}'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {

        #region Internal Methods

        // This is an explicit interface implementation, so it can only be called through an
        // IStandardActionsSecurity reference, not through a GridNode variable.
        string IStandardActionsSecurity.GetStandardActionSecurityXml()
        {
            // Uses the base class's GxEventAction form of the security XML rather than any other
            // variant the base may offer.
            return base.GetStandardActionSecurityXmlForGxEventAction();
        }

        // This is an iterator, so nothing below runs until a caller enumerates the result, and the
        // steps run in the order the caller consumes them.
        public override IEnumerable<ICustomizableColumn> GetCustomizableColumns()
        {
            // All of the base class's columns are yielded first, so the grid's own
            // runtime-selectable columns always come after them.
            foreach (ICustomizableColumn column in base.GetCustomizableColumns())
            {
                yield return column;
            }

            // The child lookup runs only after the base columns have been fully enumerated.
            GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection is called only when
            // runtime column selection is allowed. Its three out sets are then used only inside
            // this block.
            if (base.GetAllowRuntimeColumnSelectionValue() && base.ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> allAttributeColumnsWithAllowRuntimeColumnSelection, out IEnumerable<VariableNode> variableColumns, out IEnumerable<SDTVariableNode> sdtVariableColumns))
            {
                // Walks the children in their stored order instead of the out sets, so the output
                // follows the designer order. For example, with children [A1, V1, A2, S1],
                // attribute set {A2}, variable set {V1} and an empty SDT set, the yields are V1
                // then A2.
                foreach (BaseDesignerNode node in gridColumnsNode.Children)
                {
                    // The tests run in this order. A node that passes a type test but is missing
                    // from that set falls through to the later type tests. Children that match no
                    // set, or are of another node type, are skipped.
                    if (node is AttributeNode && allAttributeColumnsWithAllowRuntimeColumnSelection.Contains<AttributeNode>(node as AttributeNode))
                    {
                        // Yields an attribute column only when it is in the set the base call
                        // returned for columns that allow runtime selection.
                        yield return node as AttributeNode;
                    }
                    else if (node is VariableNode && variableColumns.Contains<VariableNode>(node as VariableNode))
                    {
                        // Yields a variable column only when it is in the variable set returned by
                        // the same call.
                        yield return node as VariableNode;
                    }
                    else if (node is SDTVariableNode && sdtVariableColumns.Contains<SDTVariableNode>(node as SDTVariableNode))
                    {
                        // Yields an SDT variable column only when it is in the returned SDT set.
                        yield return node as SDTVariableNode;
                    }
                }
            }
        }

        #endregion

    }
}
