/*
 * Defines the Grid node type purely through attributes; the class body adds no members of its own.
 * The attributes list what a grid contributes to a generated web panel: private variables for
 * orders, totals, columns, frozen titles and export data; public user controls for ordering,
 * filtering, totals, column selection, overflow menu and import or export; and client subroutines
 * and events. Every generated name is a template containing {InternalName}, so each grid's
 * artefacts are tied to its own internal name. Behaviour comes from BaseGridNode and from the
 * interfaces it implements for variable generation, grid handling, standard-action security and
 * object generation.
 */
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DataModel;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Paths;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Utils.Index;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridAttributes;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Logging;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Useractions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PreDefinedDynamicForms;
using Jalnora.SELDAZO.CommonWB.Properties;
using Jalnora.SELDAZO.Common.BuiltIn;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.Common.Helpers.IO;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Collections;
using KeyEventArgs = Jalnora.Architecture.Common.Events.KeyEventArgs;
using KeyEventHandler = Jalnora.Architecture.Common.Events.KeyEventHandler;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most method templates are quoted strings, such as
	// 'E_ApplyGridConfiguration({InternalName})'. The two unquoted ones name events on other
	// objects instead: OnLineActivateEvent uses {InternalName}.OnLineActivate, and OrderByUCClick
	// uses OrderByUC_{InternalName}.OrderByChanged, which is the name template of the OrderByUC
	// control declared first here. Renaming that control's template would therefore also require
	// changing the event template. Logical names and templates can differ: ErrorMesasge yields
	// ExcelErr_{InternalName}, and SwitchToGridView yields ToggleContentView_{InternalName}.
	// SelectColumns is declared both as a control and as an event, each with its own template. The
	// final flag is true for every variable and method and false for every control.
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]	
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.ClientSubroutine, MethodVisibilityType_Enum.PresentationAndPublic, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
	}
}
