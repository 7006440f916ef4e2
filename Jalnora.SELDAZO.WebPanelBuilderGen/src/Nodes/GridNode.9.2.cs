/*
 * Builds the list of variables a grid node contributes to the generated web panel. Class
 * attributes declare the grid's block-level variables, controls, events and subroutines by name
 * template, and GetVariables adds definitions from the grid's own variable nodes. Each enumeration
 * walks GridVariables in order, then appends one order variable when the grid has orders.
 */
using System;
using System.Collections.Generic;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef, ControlDef and MethodDef pairs a logical name with a generated-name
	// template carrying the {InternalName} placeholder, so every generated name is tied to this
	// grid's internal name. The ExtendedGridUC and OrderByUC controls share the same template, so
	// both resolve to the same generated name.
	[VariableDef("GridOrders", VariableVisibilityType.Block, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.Block, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType.AttributeVariable, ControlVisibilityType.Block, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType.AttributeVariable, ControlVisibilityType.Block, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[MethodDef("ColumnOrderChanged", MethodType.Event, MethodVisibilityType.Block, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Block, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Block, "'Export_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Block, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ImportFromCsv", MethodType.Event, MethodVisibilityType.Block, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType.AttributeVariable, ControlVisibilityType.Block, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Block, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType.Event, MethodVisibilityType.Block, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExtendedGridUC", ControlType.AttributeVariable, ControlVisibilityType.Block, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType.AttributeVariable, ControlVisibilityType.Block, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType.AttributeVariable, ControlVisibilityType.Block, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType.AttributeVariable, ControlVisibilityType.Block, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType.AttributeVariable, ControlVisibilityType.Block, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType.Subroutine, MethodVisibilityType.Block, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType.Block, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType.Block, "SelectedColumnOrder_{InternalName}", true)]
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType.Block, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType.Block, "GridMetadata_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType.Subroutine, MethodVisibilityType.Block, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Block, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType.Block, "GridMetadataColumn_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Block, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Private, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType.Block, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.Block, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Block, "ExcelErr_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
        #region IVariablesGenerator Members

        // Iterator method, so nothing runs until the caller enumerates, and GridVariables,
        // HasOrders and the model are read again on every enumeration. Definitions come out in
        // GridVariables order, with the order variable last.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            foreach (VariableNode var in GridVariables)
            {
                // An attribute-based variable is emitted whether or not it is Visible. Only
                // variables without a base attribute are filtered by visibility and data type. A
                // hidden variable with no attribute, or one whose data type is null, yields
                // nothing.
                if (var.BasedOnAttribute != null)
                {
                    // The type comes from resolving the attribute against the owning manager's
                    // model. Because of the `as` cast, a result that is not an ITypedObject
                    // reaches the constructor as null rather than throwing.
                    yield return new VariableDefinition(VariableNames.GetGridVariableName(var), var.BasedOnAttribute.GetTypedObject(var.Manager.Model) as ITypedObject);
                }
                else if (var.Visible && var.GetVariableDataType() != null)
                {
                    // Here the cast is explicit, so a data type that is not an ITypedObject throws
                    // InvalidCastException mid-enumeration. Definitions already yielded stay with
                    // the caller.
                    yield return new VariableDefinition(VariableNames.GetGridVariableName(var), (ITypedObject)var.GetVariableDataType());
                }
            }

            // Only one OrderedBy variable is added however many orders the grid has. Its name
            // comes from this node's GetVariableName, not from the grid-variable naming used
            // above.
            if (HasOrders)
            {
                VariableDefinition orderedByDefinition = new VariableDefinition(this.GetVariableName("OrderedBy"), eDBType.VARCHAR);
                // The descriptor is set to an empty string before the definition is handed out.
                orderedByDefinition.Descriptor(String.Empty);
                yield return orderedByDefinition;
            }
        }

        #endregion
    }
}
