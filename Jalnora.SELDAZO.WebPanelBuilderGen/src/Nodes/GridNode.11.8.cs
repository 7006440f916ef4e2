/*
 * Describes a grid node for a web panel designer and lists the variables it needs. The attributes
 * register the node type along with the events, subroutines, controls and variables it
 * contributes. The shown part of the class overrides EnumVariables from BaseGridNode. That method
 * turns the grid's variable nodes into VariableDefinition entries and adds one order variable when
 * the grid has orders. Because it uses yield return, no definition is built until the caller
 * enumerates the result.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name pattern below contains the {InternalName} token, which ties the declared event,
	// subroutine, control or variable to this node's internal name. The node definition shows that
	// internal name under the label "Name" and uses it as the caption.
	[ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef(name: "SwitchToGridView", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Public, event_name: "\'ToggleContentView_{InternalName}\'")]
	[MethodDef(name: "HideShowColumns", methodType: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'E_HideShowColumns({InternalName})\'")]
	[MethodDef(name: "SelectColumns", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'E_SelectColumns({InternalName})\'")]
	[MethodDef(name: "OrderByUCClick", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "OrderByUC_{InternalName}.OrderByChanged")]
	[MethodDef(name: "ApplyGridConfiguration", methodType: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'E_ApplyGridConfiguration({InternalName})\'")]
	[MethodDef(name: "OnLineActivateSubroutine", methodType: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Private, event_name: "\'U_OnLineActivate({InternalName})\'")]
	[MethodDef(name: "OnLineActivateEvent", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "{InternalName}.OnLineActivate")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}")]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "OverflowMenuUC_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "Export_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Cell, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}")]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}")]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}")]
	[MethodDef(name: "ApplyFreezeColumnTitles", methodType: MethodType_Enum.Subroutine, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'E_ApplyFreezeColumnTitles({InternalName})\'")]
	[MethodDef(name: "ExportEvent", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'Export_{InternalName}\'")]
	[MethodDef(name: "ExportToCsvEvent", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'ExportToCsv_{InternalName}\'")]
	[MethodDef(name: "ImportFromCsv", methodType: MethodType_Enum.Event, visibility: MethodVisibilityType_Enum.Protected, event_name: "\'ImportFromCsv_{InternalName}\'")]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Definitions come out in order: grid variables first, in GridVariables order, then the
		// optional order variable. A caller that stops enumerating early never reaches the later
		// steps.
		public override System.Collections.Generic.IEnumerable<VariableDefinition> EnumVariables()
		{
			// Each variable node takes at most one branch, so it yields either one definition or
			// none.
			foreach(VariableNode var in GridVariables)
			{
				// A BasedOn reference takes priority over UseExistingVariable and TypeInfo, even
				// when those are also set.
				if ((var.BasedOn != null))
				{
					// The referenced object is resolved against the model of the variable's own
					// form designer part. The as cast yields null when that object does not
					// implement ITypedObject, and the definition is still yielded in that case.
					yield return new VariableDefinition((string) var.VariableName, var.BasedOn.GetKBObject(var.FormDesignerPart.Model) as ITypedObject);
				}
				else if ((var.UseExistingVariable && var.TypeInfo != null))
				{
					// This branch runs only when both conditions hold. A node without BasedOn that
					// is missing either condition yields nothing and drops out of the list.
					yield return new VariableDefinition((string) var.VariableName, ((ITypedObject) (var.TypeInfo)));
				}
			}
			
			// When HasOrders is false, no order variable is produced at all.
			if ((HasOrders))
			{
				// The name comes from the "OrderedBy" id through GetVariableNameFromId rather than
				// being a fixed literal. The variable is typed as VARCHAR, not resolved from a
				// knowledge-base object.
				yield return new VariableDefinition((string) GetVariableNameFromId("OrderedBy"), (eDBType) (eDBType.VARCHAR));
			}
		}
	}
}
