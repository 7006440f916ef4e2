namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// EmptyFilters clears all the values, while ResetFilters restores the defaults.
	/// </summary>
	public enum CleanFiltersActionBehavior_Enum
	{
		EmptyFilters,
		ResetFilters,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		LoadDefaultValue,
		OnlyDetailedFilters,
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		UseInitialValue
	}
}
