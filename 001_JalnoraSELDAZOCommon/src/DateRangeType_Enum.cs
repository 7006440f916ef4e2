namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Manual, a semantic set, or a set returned by a provider.
	/// </summary>
	public enum DateRangeType_Enum
	{	
		Manual,
		Semantic,
		DynamicRangeSet,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Dynamic,
		NoAllowManual,
		NonDynamic,
		Range,
		Set,
		Single,
		QUICKDATE,
		RANGESET,
		Slider,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		CommomDate
	}
}
