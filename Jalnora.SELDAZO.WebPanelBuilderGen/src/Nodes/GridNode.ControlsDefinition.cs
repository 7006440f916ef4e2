using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("SelectColumns",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"SELDAZOSelectColumns{InternalName}",
		false)]
	[ControlDef("ExportControl",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"Export_{InternalName}",
		false)]
	[ControlDef("ExportToCsvControl",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"ExportToCsv_{InternalName}",
		false)]
	[ControlDef("ExtendedGridUC",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}",
		false)]
	[ControlDef("OrderByUC",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"ExtendedGridUC_{InternalName}",
		false)]
	[ControlDef("ColumnFilterSections",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"ColumnFilterSections_{InternalName}",
		false)]
	[ControlDef("FreezeColumnTitlesControlContainer",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"FreezeColumnTitlesContainer_{InternalName}",
		false)]
	[ControlDef("ImportFromCsvCtl",
		ControlType_Enum.Data,
		ControlVisibilityType_Enum.Private,
		"ImportFromCsvControl_{InternalName}",
		false)]
	public partial class GridNode
	{
	}
}
