/*
 * Extends the base grid node with the controls, variables and event methods a grid generates, each
 * declared by attribute with a name templated on the internal name. GetVariables streams the base
 * class's variables first. When ShouldGenerateOrderByUserControl is true, it then appends three
 * variables for ordering: SelectedOrderBy, GridOrders, and GridOrder, the last two typed by name
 * from the model.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using EntitiesParts = Jalnora.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each {InternalName} placeholder takes the node's internal name, so a grid named Orders gets
	/// control OrderByUC_Orders and variable GridOrders_Orders.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
		InternalNameVisible = true,	InternalNameDescription = "Name",
		CaptionProperties = "InternalName")]
	[ControlDef("SelectColumns", (ControlType_Enum)1, ControlVisibilityType_Enum.Visible, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", (ControlType_Enum)1, ControlVisibilityType_Enum.Visible, "OrderByUC_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Visible, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Visible, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Visible, "GridOrder_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged",true)]
	[MethodDef("SelectColumns", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'",true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'",true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Object, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate",true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'",true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// As an iterator this runs lazily, so the order-by check happens only after the caller has
		// enumerated every base variable.
		public override IEnumerable<FormVariable> GetVariables(EntitiesParts.VariablesPart varPart)
		{
			foreach (FormVariable baseVariable in base.GetVariables(varPart))
			{
				yield return baseVariable;
			}

			var shouldGenerateOrderByUC = ShouldGenerateOrderByUserControl();
			if (shouldGenerateOrderByUC)
			{
				// A new Variable is built before each yield, and the reassignments below swap the
				// reference, so the three yielded FormVariables never share one object.
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				variable.Type = (eDBType)4;
				// The second argument matches the key of the SelectedOrderBy VariableDef attribute
				// on the class.
				yield return new FormVariable(variable, "SelectedOrderBy");

				variable = new Jalnora.Genexus.Common.Variable(varPart);
				// The type name is resolved against the form designer part's model, and GridOrder
				// below uses the item type nested in this collection type.
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridOrders", variable);
				yield return new FormVariable(variable, "GridOrders");

				variable = new Jalnora.Genexus.Common.Variable(varPart);
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", variable);
				yield return new FormVariable(variable, "GridOrder");
			}
		}
	}
}
