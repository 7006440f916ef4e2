/*
 * Declares a grid node for the web panel designer purely through attributes, while the class body
 * stays empty and all behaviour comes from BaseGridNode and the implemented interfaces. The
 * attributes list what each grid instance brings into the generated object: private variables that
 * hold grid metadata, ordering, frozen titles and export state; generated button controls for
 * ordering, column selection, filters, export and CSV import; and event handlers and subroutines
 * tied to them. Every name template contains {InternalName}, and NodeDefinition makes that
 * internal name visible and captioned as "Name", so two grids on one panel get separate generated
 * names. ManagesChildrenSet marks the node as handling its own children.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template is expanded with the node's internal name, so a grid named Orders would get
    // variables such as ExcelFileName_Orders and GridOrders_Orders, all application-private. In
    // the MethodDef attributes further down, targets in single quotes name an event or subroutine
    // by string, such as 'Export_Orders'. Unquoted targets such as
    // ExtendedGridUC_Orders.OrderByChanged or Orders.OnLineActivate bind to an event of a
    // generated control or of the grid itself, so renaming a ControlDef template also changes
    // which event those handlers attach to.
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.ApplicationPrivate, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ApplicationPrivate, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.ApplicationPrivate, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.ApplicationPrivate, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.ApplicationPrivate, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.ApplicationPrivate, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ApplicationPrivate, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.ApplicationPrivate, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.ApplicationPrivate, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.ApplicationPrivate, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ApplicationPrivate, "GridOrders_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "Export_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "FreezeColumnTitlesContainer_{InternalName}", false)]

    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]

    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]

    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Basic, "'U_OnLineActivate({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.PrivateGenerated, "ExtendedGridUC_{InternalName}", false)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
    }
}
