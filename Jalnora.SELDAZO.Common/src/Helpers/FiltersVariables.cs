/*
 * Fixed variable and type names shared by filter code, so that code which declares or references
 * them agrees on spelling. Three values differ from their identifiers: two carry an
 * AdvancedFilter_ prefix, and K2BTagCollectionSDT holds FilterTags. As consts they are compiled
 * into callers, so changes reach them only after a rebuild.
 */
namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class FiltersVariables
    {
        public const string ServerDateVariable = "ServerDateVariable";
        public const string ServerNowVariable = "ServerNowVariable";
        public const string K2BFilterValuesSDT = "K2BFilterValuesSDT";
        public const string K2BFilterValuesSDTItem = "K2BFilterValuesSDTItem";
        public const string MultipleFilterItem = "MultipleFilterItem";
        public const string EnabledFiltersVariableName = "AdvancedFilter_EnabledFilters";
        public const string SelectedOptionVariableName = "AdvancedFilter_SelectedOption";
        public const string K2BTagCollectionSDT = "FilterTags";
        public const string DeletedTag = "DeletedTag";
    }
}
