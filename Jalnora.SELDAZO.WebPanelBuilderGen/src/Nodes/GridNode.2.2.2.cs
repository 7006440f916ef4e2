/*
 * Declares, through class attributes alone, the variables, controls, subroutines and events that a
 * grid node adds to a generated web panel. Each declaration pairs a logical key with a generated
 * name template that embeds the node's InternalName. The class body is empty, and the column logic
 * lives in the other GridNode part.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types.Html;
using Artech.Architecture.Common.Enums;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeTranslation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Utilities;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebPanel;
using Jalnora.SELDAZO.Common.WebPanel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Substituting InternalName keeps generated names distinct per grid: a grid named Orders
    // yields GridTotal_Orders, and a second grid named Lines yields GridTotal_Lines, so two grids
    // on one panel never share a variable.
    [VariableDef("GridTotal", VariableVisibilityType.Private, "GridTotal_{InternalName}", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
        ManagesChildrenSet = true,
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties="InternalName")]
    [VariableDef("GridTotals", VariableVisibilityType.Private, "GridTotals_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType.List, ControlVisibilityType.Private, "ColumnFilterSections_{InternalName}", visibleInEditor: false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType.Private, "GridColumns_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType.Private, "ExcelErr_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType.Private, "ExcelFileName_{InternalName}", true)]
    [ControlDef("ExportControl", ControlType.List, ControlVisibilityType.Private, "Export_{InternalName}", visibleInEditor:false)]
    [MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.PrivateOverride, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("OrderByUC", ControlType.List, ControlVisibilityType.Private, "OrderByUC_{InternalName}", visibleInEditor: false)]
    [ControlDef("GridTotalsUC", ControlType.List, ControlVisibilityType.Private, "GridTotalsUC_{InternalName}", visibleInEditor: false)]
    [ControlDef("GridFiltersUC", ControlType.List, ControlVisibilityType.Private, "GridFiltersUC_{InternalName}", visibleInEditor: false)]
    [MethodDef("ExportEvent", MethodType.Event, MethodVisibilityType.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType.Event, MethodVisibilityType.Public, "'ToggleContentView_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType.List, ControlVisibilityType.Private, "K2BSelectColumns{InternalName}", visibleInEditor: false)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
    {
    }
}
