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
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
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
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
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
		// Added for part 018 (LanviRa.KBUtilities): a web form condition "C when P" becomes a filter with that condition.
		FreeStyle,
		// Added for part 009 (GarmeLin.GarroTix), whose code uses these values.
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
