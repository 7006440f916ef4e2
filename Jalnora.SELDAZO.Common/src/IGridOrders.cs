/*
 * Maps a grid data column to its ascending or descending order number.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IGridOrders
    {
        int GetAscendingOrderAssociatedWithColumn(IStandardGridDataColumn column);
        int GetDescendingOrderAssociatedWithColumn(IStandardGridDataColumn column);
    }
}
