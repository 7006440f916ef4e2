namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// Where a filter is shown: the detailed filters section, or the column header of the grid.
	/// </summary>
	public enum FilterDisplayIn_Enum
	{
		DetailedFiltersSection,
		Column,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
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
		// Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
		ColumnHeader,
		Columns,
		DetailedSection,
		Filters,
		GridColumn,
		Hidden
	}
}
