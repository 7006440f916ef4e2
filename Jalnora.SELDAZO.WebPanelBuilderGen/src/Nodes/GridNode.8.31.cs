/*
 * Extends a grid designer node. It adds the grid's runtime-hideable child columns to the
 * customizable columns that the base class reports, and exposes the export generator as its only
 * condition generator. The class attributes declare the variables, controls and methods the node
 * contributes to generation. The column list depends on the node's runtime column selection
 * setting: when it is off, only the base columns are reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using NodePropertiesResources = Jalnora.SELDAZO.ObjectDesigner.SELDAZONodesPropertyResources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template here contains the {InternalName} placeholder, so each generated
    // variable, control and method name is tied to this node's name.
    [VariableDef("GridColumns", VariableVisibilityType_Enum.FromPackage, "GridColumns_{InternalName}", true), VariableDef("ExcelFileName", VariableVisibilityType_Enum.FromPackage, "ExcelFileName_{InternalName}", true), VariableDef("ErrorMesasge", VariableVisibilityType_Enum.FromPackage, "ExcelErr_{InternalName}", true), VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.FromPackage, "SelectedOrderBy_{InternalName}", true), VariableDef("GridOrder", VariableVisibilityType_Enum.FromPackage, "GridOrder_{InternalName}", true), VariableDef("GridOrders", VariableVisibilityType_Enum.FromPackage, "GridOrders_{InternalName}", true), VariableDef("GridColumn", VariableVisibilityType_Enum.FromPackage, "GridColumn_{InternalName}", true), VariableDef("GridTotals", VariableVisibilityType_Enum.FromPackage, "GridTotals_{InternalName}", true), VariableDef("GridTotal", VariableVisibilityType_Enum.FromPackage, "GridTotal_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "Export_{InternalName}", false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FromPackage, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.FromPackage, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.FromPackage, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.FromPackage, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.FromPackage, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.TableCell, ControlVisibilityType_Enum.FromPackage, "SELDAZOSelectColumns{InternalName}",false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {        
        // The method is an iterator, so no work is done until it is enumerated. Base columns come
        // first. Hideable columns follow in the order of the children under GridColumnsNode, not
        // the order of the hideable collections.
        public override IEnumerable<ICustomizableColumn> GetCustomizableVariablesAndAttributes()
        {
            foreach (ICustomizableColumn column in base.GetCustomizableVariablesAndAttributes())
                yield return column;

            // When runtime column selection is off, the result is exactly the base columns.
            if (GetAllowRuntimeColumnSelectionValue())
            {
                // The three out collections are filled once per enumeration and then only checked
                // with Contains for each child below.
                GetHideableColumns(out var hideableAttributes, out var hideableVariables, out var hideableSdtVariables);
                // Only children of the GridColumnsNode child are considered. Any other part of the
                // grid's tree is never reported here.
                foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
                {
                    // The else-if chain yields each child at most once. A child that is none of
                    // the three node kinds, or that is missing from the matching hideable
                    // collection, is skipped.
                    if (node is AttributeNode && hideableAttributes.Contains(node as AttributeNode))
                        yield return node as AttributeNode;
                    else if (node is VariableNode && hideableVariables.Contains(node as VariableNode))
                        yield return node as VariableNode;
                    else if (node is SDTVariableNode && hideableSdtVariables.Contains(node as SDTVariableNode))
                        yield return node as SDTVariableNode;
                }
            }
        }

        // Always yields exactly one generator, the value of ExportGenerator read at the moment the
        // sequence is enumerated.
        public IEnumerable<IObjectGenerator> ConditionGenerator()
        {
            yield return ExportGenerator;
        }
    }
}
