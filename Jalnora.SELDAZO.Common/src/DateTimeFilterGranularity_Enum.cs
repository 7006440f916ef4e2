/*
 * Supplies both granularity members of IFilterAttribute; Date is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum DateTimeFilterGranularity_Enum
	{
		Date,
		DateTime,
		Day,
		MM_DD_YYYY
	}
}
