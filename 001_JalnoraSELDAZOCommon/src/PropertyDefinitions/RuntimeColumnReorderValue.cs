namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    /// <summary>
    /// Yes comes first, so default(RuntimeColumnReorderValue) is Yes.
    /// </summary>
    public enum RuntimeColumnReorderValue
    {
        Yes, 
        No,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        FullReordering,
        Never,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        Fixed,
        // Added for part 009 (GarmeLin.GarroTix), whose code uses this value.
        Disabled,
        // Added for part 011 (GarmeLin.RaltaVio), whose code uses these values.
        DragAndDrop
    }
}
