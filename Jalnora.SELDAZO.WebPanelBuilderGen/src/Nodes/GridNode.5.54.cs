/*
 * Builds the form variables that a grid node adds to a panel. The class attributes declare its
 * events, subroutines, controls and variables, each named from a template on the node's internal
 * name. GetOrderVariables first passes on every variable from GetGridVariables. When the order-by
 * user control is to be generated, it then adds three more: a selected order, a list of orders and
 * a single order item.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Collections.Generic;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Static, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// This is an iterator, so nothing runs until the caller enumerates it.
		// ShouldGenerateOrderByUserControl is only checked after all grid variables have been
		// yielded.
		private System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetOrderVariables(VariablesPart varPart)
		{
			foreach (Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable e in GetGridVariables(varPart))
			{
				yield return e;
			}
			// When this is false, the sequence holds only the grid variables.
			if (ShouldGenerateOrderByUserControl())
			{
				// The second argument of each FormVariable matches a VariableDef key on the class,
				// such as "SelectedOrderBy" for SelectedOrderBy_{InternalName}.
				Jalnora.Genexus.Common.Variable f2 = new Jalnora.Genexus.Common.Variable(varPart);
				f2.Type = eDBType.VARCHAR;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(f2, "SelectedOrderBy");
				Jalnora.Genexus.Common.Variable f3 = new Jalnora.Genexus.Common.Variable(varPart);
				// The type is resolved by name against the form designer part's model.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", f3);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(f3, "GridOrders");
				Jalnora.Genexus.Common.Variable f4 = new Jalnora.Genexus.Common.Variable(varPart);
				// The item type is the nested type inside the orders collection type used for f3.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", f4);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(f4, "GridOrder");
			}
		}
	}
}
