/*
 * Column filters are placed in the title menu (0) or a filter row (1).
 */
namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings
{
	public enum ColumnFiltersPosition
	{
		TitleMenu,
		FilterRow
	}
}
