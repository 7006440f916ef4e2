// Its caller (WebFormNode.AppendGridRelatedEventCodeFromLayout) takes from a layout event the conditional block of a filter layout (CombinedFilters, OnlyGenericFilter, OnlyDetailedFilter) or of an actions region, marked "//+ If.<region>" ... "//-" like the other layout blocks it reads with BasicParser.
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    internal static class WorkWithPlusPreferences
    {
        // Returns the first block of methodText from the region's marker line to the next "//-"
        // line, marker lines included (as BasicParser.GetBlock gives it); an empty string when the
        // text has no such block. A region given as a marker itself ("//...") is used as it is.
        public static object GetStandardConditionsActionsRegions(string regionName, string methodText)
        {
            if (string.IsNullOrEmpty(regionName))
            {
                return string.Empty;
            }
            string startMarker = regionName.StartsWith("//") ? regionName : "//+ If." + regionName;
            return new BasicParser(methodText).GetBlock(new[] { startMarker }, new[] { "//-" }) ?? string.Empty;
        }
    }
}
