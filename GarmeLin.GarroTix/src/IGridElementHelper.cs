/*
 * Extension method returns true when a grid element has a business-analysis or calendar view
 * element.
 */
namespace GarmeLin.GarroTix
{
    public static class IGridElementHelper
    {
        public static bool GetHasNoPagingGridView(this IGridElement e) => e.BusinessAnalysisViewElement != null || e.CalendarViewElement != null;
    }
}
