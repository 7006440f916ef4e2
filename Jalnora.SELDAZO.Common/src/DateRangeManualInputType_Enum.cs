/*
 * Supplies IFilterAttribute.DateRangeManualInputType; TwoFields is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum DateRangeManualInputType_Enum
	{
		TwoFields,
		OneField,
		Calendar,
		Slider
	}
}
