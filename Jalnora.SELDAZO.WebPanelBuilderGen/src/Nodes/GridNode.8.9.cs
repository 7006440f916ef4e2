/*
 * Declares the Grid node of the web panel builder. Its attributes register the controls, form
 * events, subroutines and variables that a grid brings with it. Each generated name is a template
 * in which {InternalName} is replaced by the node's internal name, so two grids in one panel get
 * separate names. The NodeDefinition attribute makes the internal name visible, labels it "Name",
 * uses it as the node's caption, and marks the node as managing its own set of children. The class
 * inherits from BaseGridNode and implements the generator, grid and standard-action-security
 * interfaces, so it takes part in generation through those contracts.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ExtendedGridUC and OrderByUC control keys both expand to the same name: for an internal
	// name of Orders, each gives ExtendedGridUC_Orders. The OrderByUCClick and ColumnOrderChanged
	// events are therefore bound to that one control's OrderByChanged and ColumnOrderChanged
	// events. Templates wrapped in single quotes, such as 'Export_{InternalName}', keep their
	// quotes and name user-defined events or subroutines. Unquoted templates, such as
	// {InternalName}.OnLineActivate, take the form Control.Event and name events raised by a
	// control. Some names, such as Export_{InternalName}, appear both as a control template and
	// inside an event template, which ties that control to its event by sharing the name.
	[ControlDef("ExtendedGridUC", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.FormSubroutine, MethodVisibilityType_Enum.Basic, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.FormSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.FormSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.FormSubroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType_Enum.KBControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
	}
}
