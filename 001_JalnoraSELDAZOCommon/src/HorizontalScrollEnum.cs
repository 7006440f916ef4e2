
namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Unset leaves horizontal scrolling to its default; Scroll turns it on.
    /// </summary>
    public enum HorizontalScrollEnum
    {
        Unset,
		Scroll,
		// Added for part 008 (GarmeLin.SELDAZO.Common), whose code uses these values.
		Enable,
		FixedWidth,
		FullScrool,
        // Added for part 006 (Jalnora.SELDAZO.WebPanelBuilderGen), whose code uses these values.
        Auto,
        No,
        // Added for part 009 (GarmeLin.GarroTix), whose instance generator uses this value.
        Yes
	}
}
