namespace LanviRa.Utils
{
    /// <summary>
    /// The numeric values 0 and 1 are set explicitly, so reordering the members keeps any stored
    /// value unchanged.
    /// </summary>
    public enum ActivityLogValue
    {
        Disabled = 0,
        Enabled = 1,
        // Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
        Element = 2,
        Never = 3,
        NotSet = 4,
        Queue = 5,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        ActivityLogOn = 6,
        Include = 7,
        None = 8,
        Yes = 9,
        // Added for part 009 (GarmeLin.GarroTix), whose code uses these values.
        FULL = 10,
        Generation = 11
    }
}
