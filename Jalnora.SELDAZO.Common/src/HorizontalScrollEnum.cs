
namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Unset leaves horizontal scrolling to its default; Scroll turns it on.
    /// </summary>
    public enum HorizontalScrollEnum
    {
        Unset,
		Scroll,
		Enable,
		FixedWidth,
		FullScrool,
        Auto,
        No,
        // Yes: used by the instance generator of part 009 (GarmeLin.GarroTix).
        Yes,
        NoHorizontalScroll
	}
}
