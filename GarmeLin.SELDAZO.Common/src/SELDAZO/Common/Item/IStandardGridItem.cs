// Its callers are CommonFilter, the grid generation helpers and the pattern grids (CommonVariable implements it).
namespace GarmeLin.SELDAZO.Common.Item
{
	/// <summary>
	/// A column of a standard grid.
	/// </summary>
	public interface IStandardGridItem
	{
		string GridColumn { get; }
		bool IsUsedInWebPanelGrid();
		string GetAbstractFormForGridColumn(bool shouldGenerateGridWithoutBaseTable);
		string GetColumnFiltersSectionControlName();
		// Called by part 009's report, export and CSV objects, which choose the columns they output.
		bool GetVisible();
		bool IsUsedInReport { get; }
		bool IsUsedInExport();
		bool IsUsedInCSVImportExport();
	}
}
