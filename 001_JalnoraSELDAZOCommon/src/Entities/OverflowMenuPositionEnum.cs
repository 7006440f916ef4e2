namespace Jalnora.SELDAZO.Common.Entities
{
    /// <summary>
    /// The explicit values fix each position's number even if the entries are reordered.
    /// </summary>
    public enum OverflowMenuPositionEnum
    {
        Left=0,
        Right=1,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        Start = 2,
        End = 3,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        AfterColumns = 4,
        BeforeColumns = 5
    }
}
