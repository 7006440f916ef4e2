/*
 * Declares, through attributes alone, a grid node type for the web panel builder, with an empty
 * class body. The NodeDefinition attribute sets its caption to come from InternalName, shown as
 * "Name", and marks it as managing its children set. The MethodDef, ControlDef and VariableDef
 * attributes each bind a key to a name template that embeds {InternalName}, so every grid instance
 * gets its own subroutine, event, control and variable names. The class's behaviour comes through
 * the implemented interfaces and the BaseGridNode base class.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every template below is expanded with the node's InternalName, so with InternalName "Grid1"
	// the FreezeColumnTitles variable becomes "FreezeColumnTitles_Grid1" and HideShowColumns
	// becomes "'E_HideShowColumns(Grid1)'", with the quotes being part of the template text.
	// Renaming a grid therefore renames all of these names together. The MethodDef and VariableDef
	// entries pass true as their last argument, while every ControlDef passes false. The
	// ExtendedGridUC and OrderByUC keys share the template "ExtendedGridUC_{InternalName}", so
	// both resolve to one control name, which the OrderByChanged and ColumnOrderChanged event
	// templates also target. "SelectColumns" is used as both a MethodDef key and a ControlDef key,
	// each with a different template.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), ManagesChildrenSet = true,
	CaptionProperties = "InternalName",
	InternalNameDescription = "Name",
	InternalNameVisible = true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private,
				"'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private,
				"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public,
				"'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"{InternalName}.OnLineActivate", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Private,
				"'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"'ImportFromCsv_{InternalName}'", true)]

	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"'ExportToCsv_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
				"'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal,
				"'ToggleContentView_{InternalName}'", true)]

	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"ExportToCsv_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl,
				ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"K2BSelectColumns{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"ColumnFilterSections_{InternalName}", false)]

	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private,
				"FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private,
				"GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private,
				"GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private,
				"GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private,
				"GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private,
				"GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private,
				"GridOrders_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private,
				"SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private,
				"SelectedOrderBy_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private,
				"ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private,
				"ExcelErr_{InternalName}", true)]

	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"ExtendedGridUC_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Public,
				"ExtendedGridUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
	}
}
