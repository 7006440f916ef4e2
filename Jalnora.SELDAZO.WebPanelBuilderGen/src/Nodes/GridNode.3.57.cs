/*
 * Describes a grid designer node and produces the form variables it needs. The attributes declare
 * hidden controls, methods and variables whose names are templated on the node's InternalName.
 * GenerateVariables first yields the variables for the grid's columns. It then adds three ordering
 * variables when an order-by user control is to be generated.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections.ChildNodeCollections;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections.ChildNodeCollections.Object;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections.ChildNodeCollections.Procedure;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections.ChildNodeCollections.Transaction;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Collections.ChildNodeCollections.WebPanel;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DesignerNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in the VariableDef attributes (GridOrders, GridOrder, SelectedOrderBy)
	// match the second argument given to each FormVariable in GenerateVariables.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName")]
	[ControlDef(ControlType_Enum.SearchableControl, "SelectColumns", ControlVisibilityType_Enum.Hidden, "K2BSelectColumns{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.DesignerMethod, MethodVisibilityType_Enum.Hidden, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Hidden, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef(ControlType_Enum.SearchableControl, "OrderByUC", ControlVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}")]
	[MethodDef("OrderByUCClick", MethodType_Enum.DesignerMethod, MethodVisibilityType_Enum.Hidden, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.DesignerMethod, MethodVisibilityType_Enum.Hidden, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Hidden, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Hidden, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Hidden, "SelectedOrderBy_{InternalName}", true)]	
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {        
		// Lazily filters ColumnChildren to the columns that are selected keys or shown in the
		// selected grid. A column meeting both tests is still yielded once, and nothing is
		// evaluated until the result is enumerated.
		private IEnumerable<IGridVariableNode> ColumnVariables()
		{
			foreach(IGridVariableNode varNode in ColumnChildren)
			{
				if (varNode.IsSelectedKey() || varNode.ShouldShowInSelectedGrid())
				{
					yield return varNode;
				}
			}
		}
        // This is an explicit interface implementation, so it is reachable only through an
        // IVariablesGenerator reference. Being an iterator, it builds no variable until
        // enumerated, and it always yields the column variables before the ordering ones.
        IEnumerable<FormVariable> IVariablesGenerator.GenerateVariables(string varPart)
        {
			foreach (FormVariable columnVariable in GenerateColumnVariables(varPart))
			{
				yield return columnVariable;
			}

			// When this check is false, only the column variables are produced.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = new Variable(varPart);
				// The selected order is held as plain text, so no model type lookup is needed
				// here.
				selectedOrderBy.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");

				Variable gridOrders = new Variable(varPart);
				// The type is taken from the model's K2BGridOrders data type instead of a
				// primitive.
				Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable gridOrder = new Variable(varPart);
				// Typed as the item of K2BGridOrders, so GridOrder can hold one entry of the
				// GridOrders collection.
				Genexus.Common.Types.DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}
		}
    }
}
