namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// The kind of filter, which decides which members of IFilterAttribute apply.
	/// </summary>
	public enum FilterType
	{
		Standard,
		StringSearch,
		Multiple,
		DateRange,
		NumericRange,
		Collection,
		DateTimeRange,
		ENUMERATED_DOMAIN,
		HOUR_RANGE,
		List,
		MULTIPLE_VALUES,
		MultipleCombo,
		MultipleSelection,
		None,
		Range,
		TextBox,
		Contains,
		Date,
		DateInterval,
		From,
		To,
		MaxFilter,
		MinFilter,
		Normal,
		Variable,
		VariableRange,
		// FreeStyle: in part 018 (LanviRa.KBUtilities) a web form condition "C when P" becomes a filter with that condition.
		FreeStyle,
		SimpleList,
		SpecificFilter
	}

	/// <summary>
	/// Text forms of FilterType; each must match its enum member name exactly.
	/// </summary>
	internal static class FilterTypeConstants
	{
		public const string Standard = "Standard";
		public const string StringSearch = "StringSearch";
		public const string Multiple = "Multiple";
		public const string DateRange = "DateRange";
		public const string NumericRange = "NumericRange";
	}
}
