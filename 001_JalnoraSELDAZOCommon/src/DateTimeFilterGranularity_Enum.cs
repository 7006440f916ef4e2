namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Date compares whole days; DateTime also compares times.
	/// </summary>
	public enum DateTimeFilterGranularity_Enum
	{
		Date,
		DateTime,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Day,
		MM_DD_YYYY
	}
}
