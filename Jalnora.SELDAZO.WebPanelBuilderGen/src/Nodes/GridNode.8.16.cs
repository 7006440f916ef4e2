/*
 * Declares a Grid node type for the web panel builder through attributes alone. The class body is
 * empty, so everything it does comes from BaseGridNode and the interfaces it implements. The
 * attributes list the variables, events, subroutines and controls the node adds to its caller.
 * Each entry pairs a logical name with a name pattern. Every pattern embeds {InternalName}, so two
 * grids in one panel get distinct names: with internal names Orders and Lines, GridOrder becomes
 * GridOrder_Orders and GridOrder_Lines. The visibility value on each entry sets where that member
 * is exposed.
 */
using System.Diagnostics.CodeAnalysis;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Artech.Genexus.Common;
using LanviRa.Utils.Constants;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The NodeDefinition shows the internal name under the label Name and uses it as the caption,
    // so the caption and every generated name change together when it is edited. The
    // ExtendedGridUC and OrderByUC entries share the pattern ExtendedGridUC_{InternalName}, so
    // they resolve to one control name. The ColumnOrderChanged and OrderByUCClick events are both
    // raised on that control, so editing the pattern on only one of the two entries would split
    // them onto different names. Only SwitchToGridView is InCallerAndExternal and only
    // OnLineActivateSubroutine is External; every other member is InCaller.
    [NodeDefinition(@"Grid", false, @"LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = @"Name", CaptionProperties = @"InternalName", ManagesChildrenSet = true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InCaller, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.InCaller, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.InCaller, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.InCaller, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.InCaller, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.InCaller, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InCaller, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InCaller, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.InCaller, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InCaller, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InCaller, "ExcelFileName_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"{InternalName}.OnLineActivate", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"'ExportToCsv_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.InCallerAndExternal, @"'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InCaller, @"'Export_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InCaller, @"'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InCaller, @"'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, @"'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InCaller, @"'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"K2BSelectColumns{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"Export_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"ExtendedGridUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.EventlessControl, ControlVisibilityType_Enum.InCaller, @"FreezeColumnTitlesContainer_{InternalName}", false)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
    }
}
