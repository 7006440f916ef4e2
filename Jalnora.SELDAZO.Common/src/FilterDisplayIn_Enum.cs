/*
 * Returned by IFilterAttribute.GetEffectiveDisplayInValue; eighteen members,
 * DetailedFiltersSection is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum FilterDisplayIn_Enum
	{
		DetailedFiltersSection,
		Column,
		AdvancedFilters,
		Both,
		DetailsFormAndToolbar,
		DetailsGridColumns,
		Grid,
		Inside,
		SearcherGrid,
		Txbfromattribute,
		FilterBar,
		None,
		ColumnHeader,
		Columns,
		DetailedSection,
		Filters,
		GridColumn,
		Hidden
	}
}
