/*
 * Supplies IFilterAttribute.DateRangeType with thirteen members; Manual is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum DateRangeType_Enum
	{	
		Manual,
		Semantic,
		DynamicRangeSet,
		Dynamic,
		NoAllowManual,
		NonDynamic,
		Range,
		Set,
		Single,
		QUICKDATE,
		RANGESET,
		Slider,
		CommomDate
	}
}
