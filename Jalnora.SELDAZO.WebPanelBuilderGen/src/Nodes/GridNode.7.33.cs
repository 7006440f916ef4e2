/*
 * Part of the grid node: the class attributes declare the private variables, user controls and
 * events that the node generates, and the two iterator methods list what it generates. The column
 * method streams the grid columns, then, if runtime column selection is on, the hideable columns
 * in the order they sit under the grid's GridColumnsNode child. The object method hands the export
 * generator to callers that collect generated objects. Both are iterators, so nothing runs until a
 * caller enumerates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.Collections;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Services;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeGeneratorFramework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper.Bases;
using Artech.Architecture.UI.Framework.Forms;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every VariableDef, ControlDef and MethodDef name template below contains {InternalName}.
    // This ties each generated variable, control and method name to this node's InternalName
    // property.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateEventHandler, "'ToggleContentView_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {        
        /// <summary>
        /// Retrieves the grid columns followed by the hideable columns when runtime column selection is allowed.
        /// </summary>
        /// <returns> IEnumerable<ICustomizableColumn>  </returns>
        public IEnumerable<ICustomizableColumn> GetAllColumnsToGenerateTest()
        {
            // The grid columns come first and pass through unfiltered, so callers always see them
            // before any hideable column.
            foreach (ICustomizableColumn column in GetGridColumns())
            {
                yield return column;
            }

            // When runtime column selection is off, enumeration stops here. GetHideableColumns is
            // then never called and only the grid columns are returned.
            if (!GetAllowRuntimeColumnSelectionValue())
            {
                yield break;
            }

            AttributeNode[] filterAttributes;
            VariableNode[] filterVariables;
            SDTVariableNode[] filterSDTVariables;
            // The three arrays serve only as membership sets for the loop below. The output order
            // comes from the child list, not from the order inside these arrays.
            GetHideableColumns(out filterAttributes, out filterVariables, out filterSDTVariables);            

            // Walking the GridColumnsNode children keeps the hideable columns in their designer
            // order. For example, if the children are A, V and B, and only B and V are hideable,
            // the loop yields V and then B.
            foreach (var child in this.GetChildByType<GridColumnsNode>().Children)
            {
                // Each child is checked against the array for its own node type. A child that is
                // in none of the arrays, or is of another type, is skipped. Because the branches
                // are else-if, a child is yielded at most once by this loop.
                if (child is AttributeNode attributeNode && filterAttributes.Contains(attributeNode))
                {
                    yield return attributeNode;
                }
                else if (child is VariableNode variableNode && filterVariables.Contains(variableNode))
                {
                    yield return variableNode;
                }
                else if (child is SDTVariableNode sdtVariableNode && filterSDTVariables.Contains(sdtVariableNode))
                {
                    yield return sdtVariableNode;
                }
            }            
        }

        // The shown body has no condition, so a single item is produced: the value of
        // ExportGenerator at the moment enumeration reaches it.
        public IEnumerable<IObjectGenerator> GenerateObjects()
        {
            yield return ExportGenerator;
        }
    }
}
