/*
 * Names the export layout subroutines as string constants. Each value keeps its enclosing single
 * quotes, so it can be compared or written out as is.
 */
namespace Jalnora.SELDAZO.Common.Report
{
    public static class ExportLayoutSubroutines
    {
        /// <summary>
        /// Each constant's value is its own name in single quotes; only the quotes are added.
        /// </summary>
        public const string BeforeTitle = "'BeforeTitle'";
        public const string BeforeInitialization = "'BeforeInitialization'";
        public const string AfterInitialization = "'AfterInitialization'";
        public const string BeforeFilters = "'BeforeFilters'";
        public const string BeforeGridTitles = "'BeforeGridTitles'";
        public const string BeforeGridRow = "'BeforeGridRow'";
        public const string AfterGridRow = "'AfterGridRow'";
        public const string AfterGrid = "'AfterGrid'";
        public const string AfterResponse = "'AfterResponse'";
    }
}
