/*
 * Defines a grid node for a web panel designer that, besides the base grid's output, contributes
 * variables used by an order-by user control. Both enumerators are gated by
 * ShouldGenerateOrderByUserControl, so when it is false they add nothing beyond the base grid's
 * variables. GetVariables yields the grid variables that are selected keys or shown in the
 * selected grid. GetFormVariables yields the base form variables and then three order-by
 * variables.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structures;
using Artech.Core.Metadata;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SDTs;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Schemas.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Columns;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Columns.BooleanAsImageColumn;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The names given in the VariableDef attributes (SelectedOrderBy, GridOrders, GridOrder) are
	/// the same names GetFormVariables attaches to the variables it creates.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef("HideShowColumns", MethodType_Enum.Post, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Post, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.PostClickControl, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.PostClickControl, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.PostClickControl, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.PostInOut, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.PostInOut, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// The iterator is lazy, so the check and the model query run only when a caller enumerates
		// it. If ShouldGenerateOrderByUserControl is false, the sequence is empty.
		IEnumerable<IGridVariableNode> IVariablesGenerator.GetVariables()
		{
			if (ShouldGenerateOrderByUserControl())
			{
				foreach (IGridVariableNode selectecGridVariableNode in ((IARVariablesHolder)this.FormDesignerPart.Model).GetSelectedGridVariables(filter))
				{
					// A variable passes if it is a selected key, even when it is not shown in the
					// selected grid.
					if (((IGridItem)selectecGridVariableNode).IsSelectedKey() || selectecGridVariableNode.ShouldShowInSelectedGrid())
						yield return selectecGridVariableNode;
				}
			}
		}

		// Base variables come first, so callers see them before the three order-by variables.
		public override IEnumerable<FormVariable> GetFormVariables(VariablesPart varPart)
		{
			foreach (FormVariable formVariable in base.GetFormVariables(varPart))
				yield return formVariable;

			if (ShouldGenerateOrderByUserControl())
			{
				Variable selectedOrderBy = new Variable(varPart);
				selectedOrderBy.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");

				Variable gridOrders = new Variable(varPart);
				// The type is parsed by name against the designer model into the new variable.
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable order = new Variable(varPart);
				// GridOrder is typed as the item type of the GridOrders collection, so it holds
				// one entry of that list.
				DataType.ParseInto(this.FormDesignerPart.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", order);
				yield return new FormVariable(order, "GridOrder");
			}
		}
	}
}
