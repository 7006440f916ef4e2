/*
 * Declares the Grid node as a class with an empty body: everything it adds to BaseGridNode is
 * declared in attributes rather than code. The attributes list seven methods (events and
 * subroutines), nine variables and six user controls. Each has a name template, and every template
 * contains the {InternalName} placeholder. The NodeDefinition attribute makes that internal name
 * visible, labels it "Name" and uses it as the caption. The class also takes on the
 * IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid and IGenerateObject
 * interfaces, with no member written here.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Genexus.Common;
    using Jalnora.SELDAZO.Common.Report;
    using Artech.Genexus.Common.Types;
    using Artech.Architecture.Common.Objects;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;

    // Some of these method templates point at names declared further down. For a grid whose
    // internal name is Orders, OrderByUCClick becomes OrderByUC_Orders.OrderByChanged, which is
    // the OrderByChanged member of the OrderByUC control named OrderByUC_Orders. ExportEvent's
    // template 'Export_Orders' matches the ExportControl name Export_Orders. OnLineActivateEvent
    // instead uses the grid's own name, giving Orders.OnLineActivate. Renaming one of the control
    // templates without changing the matching method template breaks that pairing. All method and
    // variable attributes pass true as their last argument, and all control attributes pass false.
    [MethodDefAttribute("ExportEvent", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_override, "'Export_{InternalName}'", true)]
    [MethodDefAttribute("SwitchToGridView", MethodType_Enum.@event, MethodVisibilityType_Enum.method, "'ToggleContentView_{InternalName}'", true)]
    [MethodDefAttribute("SelectColumns", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_override, "'E_SelectColumns({InternalName})'", true)]
    [MethodDefAttribute("OrderByUCClick", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_override, "OrderByUC_{InternalName}.OrderByChanged", true)]

    [MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.subroutine, MethodVisibilityType_Enum.both, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDefAttribute("HideShowColumns", MethodType_Enum.subroutine, MethodVisibilityType_Enum.protected_override, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.@event, MethodVisibilityType_Enum.protected_override, "{InternalName}.OnLineActivate", true)]

    [VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.protected_override, "ExcelErr_{InternalName}", true)]
    [VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.protected_override, "ExcelFileName_{InternalName}", true)]
    [VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.protected_override, "GridTotal_{InternalName}", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.protected_override, "GridColumns_{InternalName}", true)]
    [VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.protected_override, "GridTotals_{InternalName}", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.protected_override, "GridColumn_{InternalName}", true)]
    [VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.protected_override, "SelectedOrderBy_{InternalName}", true)]
    [VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.protected_override, "GridOrder_{InternalName}", true)]
    [VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.protected_override, "GridOrders_{InternalName}", true)]

    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "OrderByUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.protected_override, "Export_{InternalName}", false)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
    }
}
