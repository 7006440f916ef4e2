/*
 * Declares the Grid node of the web panel builder entirely through metadata. The class body is
 * empty, so its behaviour comes from BaseGridNode and from the IGrid, IStandardActionsSecurity,
 * IFilterContext and ICollectionView contracts it takes on. The attributes on the class describe
 * what each grid brings into a panel: private variables, user controls, events and subroutines.
 * These cover export to Excel and CSV, CSV import, column selection, ordering, column filter
 * sections, frozen column titles and line activation. Every name template embeds {InternalName},
 * so two grids in one panel get distinct names as long as their internal names differ. For
 * example, grids named Orders and Lines yield GridMetadata_Orders and GridMetadata_Lines.
 */
#region Using Directives

using Jalnora.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.DTO;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Providers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Workpanel.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Workpanel;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Grid.Nodes;
using Jalnora.Common.Query;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // NodeDefinition registers the node as Grid, shows its internal name under the label Name, and
    // lists InternalName, GridSDT and LevelGridSDT as caption properties. Quoted method templates
    // such as 'Export_{InternalName}' use the named event and subroutine form, while dotted ones
    // like ExtendedGridUC_{InternalName}.OrderByChanged attach to an event of the control named
    // before the dot. OrderByUC and ExtendedGridUC share the template
    // ExtendedGridUC_{InternalName}, so ColumnOrderChanged and OrderByChanged both bind to that
    // one control name; for a grid named Orders, both resolve to ExtendedGridUC_Orders. Only
    // OnLineActivateSubroutine is declared protected, and every other member is private.
    [NodeDefinition("Grid", false, "Grid",
                          InternalNameVisible = true,
                          InternalNameDescription = "Name",
                          ManagesChildrenSet = true,
                          CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    //Export
    [ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDefAttribute("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDefAttribute("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    //Grid Variables
    [VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView
    {
    }
}
