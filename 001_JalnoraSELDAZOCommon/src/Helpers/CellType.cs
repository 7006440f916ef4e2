namespace Jalnora.SELDAZO.Common.Helpers
{
    /// <summary>
    /// Tells how a cell's content is laid out: one description, one item, or several items.
    /// </summary>
    public enum CellType
    {
        OneDescriptionInCell,
        SimpleItem,
        MultipleItems,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        MoreItems,
        SingleItemJoinedDescription,
        SingleItemSeparateDescription,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        MultipleCell,
        NoSkipDescriptionAbove,
        SingleCell
    }
}
