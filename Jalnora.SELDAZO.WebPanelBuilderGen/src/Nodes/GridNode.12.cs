/*
 * Declares the Grid node of the web panel builder generator through attributes on GridNode.
 * GridNode derives from BaseGridNode and implements the grid, standard-actions-security,
 * filter-context, collection-view, object-generation and two variable-generation interfaces. Each
 * method, variable and control attribute pairs a logical name with a name pattern that embeds the
 * {InternalName} placeholder. The node definition makes the internal name visible under the label
 * Name, sets ManagesChildrenSet, and lists InternalName, GridSDT and LevelGridSDT as caption
 * properties. The class body adds no members of its own.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Method and variable definitions all pass true as their last argument, and every control
	// definition passes false. Some method patterns are quoted names such as
	// 'E_SelectColumns({InternalName})', while others name a member event. For example,
	// OnLineActivateEvent points at {InternalName}.OnLineActivate on the grid itself, and
	// ColumnOrderChanged and OrderByUCClick point at events of ExtendedGridUC_{InternalName}. The
	// OrderByUC and ExtendedGridUC controls resolve to that same pattern. Logical names are unique
	// only within one kind: SelectColumns is both a control and a method. OnLineActivateSubroutine
	// is the only method declared Public, and every variable is Local. The variable name
	// ErrorMesasge stands as written and maps to ExcelErr_{InternalName}.
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Local, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Local, "GridMetadataColumn_{InternalName}", true)]
	[NodeDefinitionAttribute("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}", true)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.Child, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}", true)]
	public class GridNode : BaseGridNode, Common.IGrid, Common.IStandardActionsSecurity, Common.IFilterContext, Common.ICollectionView, Common.Interop.IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
	}
}
