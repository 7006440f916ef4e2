/*
 * Describes a control's value source: its control type, fixed Values, DataSourceFrom choice, a
 * data-provider reference and an EmptyItem flag, with HasControlTypeNode reported separately.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common
{
	public interface IControlInfo
	{
		bool HasControlTypeNode { get; }
		LanviRaControlType_Enum ControlType { get; }
		CT_GXTXVAL_type Values { get; }
		ControlDataSourceFrom_Enum DataSourceFrom { get; }
		KBObjectReference ValuesDataProvider { get; }
		bool EmptyItem { get; }
	}
}
