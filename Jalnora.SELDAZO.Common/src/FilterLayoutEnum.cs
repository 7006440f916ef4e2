/*
 * Lists six filter layouts; NoFilters is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
	public enum FilterLayoutEnum
	{
		NoFilters,
		OnlyGeneric,
		OnlyDetailed,
		Combined,
		OnlyOffSection,
		OnlyColumns
	}
}
