// Stand-in for the host IDE SDK: the stored values of a grid's paging mode property (HTMLSFL: the web grid's properties).
namespace Artech.Genexus.Common.Properties.HTMLSFL
{
    public static class PagingModeGridValue
    {
        public const string OnePageAtATime = "OnePageAtATime";
        public const string InfiniteScrolling = "InfiniteScrolling";
    }
}
