namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Whether a manual date range is entered in two fields or in one.
	/// </summary>
	public enum DateRangeManualInputType_Enum
	{
		TwoFields,
		OneField,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Calendar,
		Slider
	}
}
