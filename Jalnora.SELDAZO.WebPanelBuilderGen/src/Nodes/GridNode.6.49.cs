/*
 * Declares the Grid node type with an empty class body, so its behaviour comes from BaseGridNode
 * and the two interfaces it implements. Its attributes attach metadata: the node definition, two
 * control definitions, three variable definitions and five method or event definitions.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	/// <summary>
	/// Every control, variable and method template below embeds {InternalName}, and
	/// CaptionProperties points at that same property. So nodes with different internal names get
	/// distinct names once the placeholder is filled: for InternalName "Orders",
	/// GridOrder_{InternalName} reads GridOrder_Orders.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible= true, InternalNameDescription="Name", CaptionProperties="InternalName")]	
	[ControlDef("OrderByUC", ControlType_Enum.Variable, ControlVisibilityType_Enum.Method, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Variable, ControlVisibilityType_Enum.Method, "K2BSelectColumns{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Method, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Method, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Method, "SelectedOrderBy_{InternalName}", true)]

	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Method, @"{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine , @"'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Method, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Method, @"'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event , MethodVisibilityType_Enum.Method, @"'E_SelectColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
	}
}
