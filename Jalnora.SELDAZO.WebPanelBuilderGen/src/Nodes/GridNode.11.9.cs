/*
 * Declares the grid node type for the web panel builder generator. Its class body is empty, so its
 * behavior comes from BaseGridNode and the three interfaces it implements. The attributes on the
 * class supply its metadata: a Grid node definition plus named variable, control and method
 * declarations. Each declaration pairs a logical name with a visibility kind and a name template
 * built on the {InternalName} placeholder, which ties every generated name to the node's internal
 * name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every template here embeds {InternalName}, so grids with different internal names get
	// distinct names; for a grid named Orders, GridOrder_{InternalName} would read
	// GridOrder_Orders. The last argument is true on all VariableDef and MethodDef entries and
	// false on all ControlDef entries. Most entries are ServerAndClient; only SwitchToGridView is
	// Hidden, and only OnLineActivateSubroutine is ServerOnly. OrderByUCClick targets the
	// OrderByChanged event of OrderByUC_{InternalName}, the same name the OrderByUC control
	// template produces, so renaming one template without the other would break that binding.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ServerAndClient, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.ServerAndClient, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.ServerAndClient, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ServerAndClient, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.ServerAndClient, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.ServerAndClient, "GridOrders_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "ColumnFilterSections_{InternalName}", false)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ServerAndClient, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ServerAndClient, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ServerAndClient, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.SourceForm, ControlVisibilityType_Enum.ServerAndClient, "OrderByUC_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.MethodSubroutine, MethodVisibilityType_Enum.ServerAndClient, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.InternalEventServerAndClient, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.InternalEventServerAndClient, MethodVisibilityType_Enum.ServerAndClient, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.InternalEventServerAndClient, MethodVisibilityType_Enum.ServerAndClient, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.InternalEventServerAndClient, MethodVisibilityType_Enum.ServerAndClient, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.InternalEventServerAndClient, MethodVisibilityType_Enum.ServerAndClient, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.ServerAndClient, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.MethodSubroutine, MethodVisibilityType_Enum.ServerAndClient, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.MethodSubroutine, MethodVisibilityType_Enum.ServerAndClient, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.MethodSubroutine, MethodVisibilityType_Enum.ServerOnly, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
	}
}
