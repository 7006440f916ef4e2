/*
 * Declares a grid node for a web panel generator, whose attributes list the events, subroutines,
 * controls and variables it contributes, each named from a template filled with the node's
 * internal name. GetVariables streams the variables the base grid produces and then, when the
 * order-by user control is to be generated, adds three more. Those three are a text holder for the
 * selected order and a collection plus item variable whose types are parsed from type names in the
 * form designer's model.
 */
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  /// <summary>
  /// Each "{InternalName}" placeholder is filled from the node's name, so an internal name of
  /// Orders gives "GridOrder_Orders" and "'E_SelectColumns(Orders)'".
  /// </summary>
  [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
  [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
  [ControlDef("OrderByUC", ControlType_Enum.ServerUserControl, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
  [ControlDef("SelectColumns", ControlType_Enum.ServerUserControl, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
  [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
  [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
  [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
  [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
  [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
  [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
  [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
  public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
  {
    #region Public Methods

    // Runs lazily as an iterator, so nothing is created until a caller enumerates the result.
    public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
    {
      foreach (FormVariable item in base.GetVariables(varPart))
      {
        yield return item;
      }

      // When this is false, callers see exactly the base variables and nothing more.
      if (this.ShouldGenerateOrderByUserControl())
      {
        // A new Variable is built for each yield, so reassigning variable below leaves the already
        // yielded FormVariable untouched.
        Variable variable = new Variable(varPart);
        variable.Type = eDBType.VARCHAR;
        yield return new FormVariable(variable, "SelectedOrderBy");

        variable = new Variable(varPart);
        // Rather than setting eDBType directly, the type is resolved by name against the form
        // designer's model.
        DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", variable);
        yield return new FormVariable(variable, "GridOrders");

        variable = new Variable(varPart);
        DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", variable);
        yield return new FormVariable(variable, "GridOrder");
      }
    }

    #endregion
  }
}
