/*
 * Declares, through attributes, the per-grid methods, variables and controls whose name templates
 * embed the node's InternalName, and adds two helpers to the partial GridNode class.
 * GetVariableDefinitionList turns every variable definition into a form variable, sorted by name.
 * GetSDTColumns lazily yields the grid's customizable columns: action nodes first, then, only when
 * runtime column selection is both allowed and to be generated, the column children picked out by
 * ShouldGenerateRuntimeColumnSelection. Both rely on members of the class's other parts and of
 * BaseGridNode, such as GetAllVariableDefinitions, GetActionNodes and GetChildByType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.WebPanels;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common.DataObjects.WebPanels;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Collections;
using LanviRa.Iterators;
using Jalnora.SELDAZO.Architecture.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template in the attributes below contains the {InternalName} placeholder. The
    // OrderByUC and ExtendedGridUC control definitions use the same template,
    // ExtendedGridUC_{InternalName}.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", checkExist: true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, @"{InternalName}.OnLineActivate", checkExist: true)]

    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", checkExist: true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Nodes, "FreezeColumnTitles_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]

    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", checkExist: true)]

    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Nodes, "GridMetadata_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Nodes, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Nodes, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Nodes, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Nodes, "GridOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Nodes, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Nodes, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Nodes, "GridMetadataActionGroup_{InternalName}", true)]

    [ControlDef("ExtendedGridUC", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", checkExist: true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", checkExist: true)]

    [ControlDef("ExportToCsvControl", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Nodes, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Nodes, "ExcelErr_{InternalName}", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", checkExist: true)]

    [ControlDef("ImportFromCsvCtl", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", checkExist: true)]

    [ControlDef("SelectColumns", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", checkExist: true)]

    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", checkExist: true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ToggleContentView_{InternalName}'", checkExist: true)]

    [ControlDef("ExportControl", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", checkExist: true)]

    [ControlDef("ColumnFilterSections", ControlType_Enum.ControlName, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]

    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // Wraps the sequence from GetVariableList with ToFormVariableList, so the returned list
        // keeps the ascending NameNoAmp order.
        public FormVariableList GetVariableDefinitionList()
        {
            return Jalnora.Common.Collections.CollectionExtensions.ToFormVariableList(GetVariableList());
        }

        // The query is deferred, so GetAllVariableDefinitions is read only when the result is
        // enumerated. Each definition maps to exactly one FormVariable with Border set to "None".
        // Definitions with equal NameNoAmp are all kept, because orderby does not remove
        // duplicates. For example, definitions named B and A come out as A then B.
        private IEnumerable<FormVariable> GetVariableList()
        {
            return from vd in GetAllVariableDefinitions()
                   orderby vd.NameNoAmp
                   select new FormVariable(vd.NameNoAmp, vd.Type, false) { Border = "None" };
        }

        // This is an iterator, so no code runs until the caller enumerates it. Each new
        // enumeration calls GetActionNodes, GetAllowRuntimeColumnSelectionValue and possibly
        // ShouldGenerateRuntimeColumnSelection again. Action nodes always come before any column.
        private IEnumerable<ICustomizableColumn> GetSDTColumns()
        {
            // The explicit enumerator inside a using block is disposed even if the consumer stops
            // enumerating after the first action.
            using (IEnumerator<GridActionNode> e2 = GetActionNodes().GetEnumerator())
            {
                while (e2.MoveNext())
                {
                    yield return e2.Current;
                }
            }

            // The && short-circuits, so ShouldGenerateRuntimeColumnSelection is called only when
            // runtime column selection is allowed. Its three out sequences are read only inside
            // this block. If either test is false, only the action nodes are yielded.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> attNodes, out IEnumerable<VariableNode> varNodes, out IEnumerable<SDTVariableNode> sdtNodes))
            {
                // Walks the GridColumnsNode children in their own order. The output therefore
                // follows the grid's column order rather than the order of attNodes, varNodes or
                // sdtNodes.
                using (IEnumerator<BaseDesignerNode> e = GetChildByType<GridColumnsNode>().Children.GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        // Each child is matched by its type against the matching out sequence, so
                        // it is yielded at most once. Children of other types, or ones missing
                        // from their sequence, are skipped. For example, with columns [A1, V1,
                        // A2], attNodes {A2} and varNodes {V1}, the result after the actions is V1
                        // then A2. Contains scans its sequence for every child.
                        if (e.Current is AttributeNode && attNodes.Contains(e.Current as AttributeNode))
                        {
                            yield return e.Current as AttributeNode;
                        }
                        else
                        {
                            // This branch is reached only when the child is not an AttributeNode
                            // or is not in attNodes.
                            if (e.Current is VariableNode && varNodes.Contains(e.Current as VariableNode))
                            {
                                yield return e.Current as VariableNode;
                            }
                            else
                            {
                                // Last branch: SDT variable columns are yielded only if sdtNodes
                                // contains them. No other node type is ever returned.
                                if (e.Current is SDTVariableNode && sdtNodes.Contains(e.Current as SDTVariableNode))
                                {
                                    yield return e.Current as SDTVariableNode;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
