/*
 * Provides a web panel grid node. Its attributes declare the variables, controls and methods
 * generated for it, each named from a template that holds an {InternalName} placeholder.
 * GetColumns filters the node's children down to grid variable columns, and GetSelectedGridNodes
 * narrows that set to the columns that report they belong in the selected grid.
 * GetSelectedGridOrderBy yields the base class's variables first, then adds three ordering
 * variables when the order-by user control is to be generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa_WebPanelBuilderGen_Src.DefaultControls;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using LanviRa_WebPanelBuilderGen_Src.Nodes.Grid;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef, ControlDef and MethodDef is a logical key, such as
	// "GridOrders", and the second string argument is the name template for that generated
	// element.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.InsideClass, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.InsideClass, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InsideClass, "SelectedOrderBy_{InternalName}", true)]

	[ControlDef("OrderByUC", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.InsideClass, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.InsideClass, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.EventHandlerMethod, MethodVisibilityType_Enum.InsideClass, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.EventHandlerMethod, MethodVisibilityType_Enum.InsideClass, "{InternalName}.OnLineActivate", true)]
	[MethodDef("SelectColumns", MethodType_Enum.EventHandlerMethod, MethodVisibilityType_Enum.InsideClass, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.SubroutineMethod, MethodVisibilityType_Enum.InsideClass, "'E_HideShowColumns({InternalName})'", true)]


	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		public IEnumerable<IGridVariableNode> GetColumns()
		{
			// Children are kept in their original order, and those that do not implement
			// IGridVariableNode are skipped.
			return this.ChildNodes.Where(x => x is IGridVariableNode).Cast<IGridVariableNode>();
		}
		public IEnumerable<FormVariable> GetSelectedGridOrderBy(VariablesPart varPart)
		{
			// The base variables are yielded first, so the order-by variables always follow them.
			foreach (FormVariable each in base.GetSelectedGridOrderBy(varPart))
			{
				yield return each;
			}

			// When this returns false, the caller receives only the base variables.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable variableSelectedOrderBy = new Variable(varPart);
				variableSelectedOrderBy.Type = eDBType.INT64;
				// The second argument reuses the "SelectedOrderBy" key declared in the VariableDef
				// attributes, which ties this variable to its name template.
				yield return new FormVariable(variableSelectedOrderBy, "SelectedOrderBy");
				Variable variableGridOrders = new Variable(varPart);
				// ParseInto types the variable from the named type resolved in the designer part's
				// model. The item type below is the element type of this collection.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", variableGridOrders);
				yield return new FormVariable(variableGridOrders, "GridOrders");
				Variable variableGridOrder = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variableGridOrder);
				yield return new FormVariable(variableGridOrder, "GridOrder");
			}
		}
		public IEnumerable<IGridVariableNode> GetSelectedGridNodes()
		{
			// The query is lazy, so ShouldShowInSelectedGrid is evaluated again each time the
			// result is enumerated.
			return GetColumns().Where(x => x.ShouldShowInSelectedGrid());
		}
	}
}
