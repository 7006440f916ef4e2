/*
 * Nine cell layout kinds, implicitly valued 0 through 8 in declaration order, so
 * OneDescriptionInCell is the default.
 */
namespace Jalnora.SELDAZO.Common.Helpers
{
    public enum CellType
    {
        OneDescriptionInCell,
        SimpleItem,
        MultipleItems,
        MoreItems,
        SingleItemJoinedDescription,
        SingleItemSeparateDescription,
        MultipleCell,
        NoSkipDescriptionAbove,
        SingleCell
    }
}
