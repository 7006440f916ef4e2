/*
 * Returns a data item's control type, preferring one the item defines explicitly and otherwise
 * deriving it from the item's type information.
 */
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.Report
{
	public static class DataItemHelper
	{
		public static LanviRaControlType_Enum GetControlType(IDataItem dataItem)
		{
			if (dataItem.HasDefinedControlType)
				return dataItem.DefinedControlType;
			else
				return (LanviRaControlType_Enum)Jalnora.SELDAZO.Common.Helpers.Helpers.Item.TypedObjectControlType(dataItem.GetTypeInfo());
		}
	}
}
