/*
 * Supplies the extra form variables the Grid node needs in the generated web panel, through the
 * IVariablesGenerator interface. The grid's order-by variables come first, then three order-by
 * control variables only when ShouldGenerateOrderByUserControl returns true.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Util;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// This is an explicit interface implementation, so it can only be called through
		// IVariablesGenerator. Because it is an iterator, nothing runs until the caller enumerates
		// it, and each enumeration builds new Variable objects.
		IEnumerable<FormVariable> IVariablesGenerator.GetAdditionalVariables(VariablePart varPart)
		{
			foreach (FormVariable variable in GetGridOrderByVariables(varPart))
			{
				yield return variable;
			}

			// When this is false, the sequence holds only what GetGridOrderByVariables yields.
			if (ShouldGenerateOrderByUserControl())
			{
				var selectedOrderByVariable = new Variable(varPart) { Type = eDBType.SMALLINT };
				// The second argument is the same string as the "SelectedOrderBy" key in this
				// class's VariableDef attributes. The same pairing holds for "GridOrders" and
				// "GridOrder".
				yield return new FormVariable(selectedOrderByVariable, "SelectedOrderBy");

				var gridOrdersVariable = new Variable(varPart);
				// The type is set by parsing a type name against the designer model rather than by
				// assigning an eDBType.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", gridOrdersVariable);
				yield return new FormVariable(gridOrdersVariable, "GridOrders");

				var gridOrderVariable = new Variable(varPart);
				// The dotted name refers to the K2BGridOrdersItem type under K2BGridOrders.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrderVariable);
				yield return new FormVariable(gridOrderVariable, "GridOrder");
			}
		}
	}
}
