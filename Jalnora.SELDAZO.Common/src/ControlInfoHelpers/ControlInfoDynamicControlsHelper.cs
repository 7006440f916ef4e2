using System.Linq;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using static Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.Common.ControlInfoHelpers
{
	public static class ControlInfoDynamicControlsHelper
	{
		/// <summary>
		/// True when the control shows descriptions of its items taken from attributes: an Edit
		/// whose input type is Descriptions, or a control that takes a data source and takes it
		/// from attributes. Such a control has an ItemDescriptions setting.
		/// </summary>
		public static bool IsDynamicControlInfoWithDescription(LanviRaControlType_Enum controlType, ControlDataSourceFrom_Enum dataSourceFrom, InputType_Enum inputType)
		{
			return (controlType == LanviRaControlType_Enum.Edit && inputType == InputType_Enum.Descriptions) ||
				(dataSourceFrom == ControlDataSourceFrom_Enum.Attributes && DatasourceFromProperty.ControlTypesWherePropertyApplies.Contains(controlType));
		}
	}
}
