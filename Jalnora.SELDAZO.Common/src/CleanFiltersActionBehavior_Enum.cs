/*
 * Lists five clean-filters behaviors; EmptyFilters is zero, so it is the type's default value.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum CleanFiltersActionBehavior_Enum
	{
		EmptyFilters,
		ResetFilters,
		LoadDefaultValue,
		OnlyDetailedFilters,
		UseInitialValue
	}
}
