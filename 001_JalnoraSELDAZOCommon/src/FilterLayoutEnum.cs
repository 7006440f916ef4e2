namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Which filter sections a screen contains.
	/// </summary>
	public enum FilterLayoutEnum
	{
		NoFilters,
		OnlyGeneric,
		OnlyDetailed,
		Combined,
		OnlyOffSection,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		OnlyColumns
	}
}
