
namespace Jalnora.SELDAZO.Common
{
    /// <summary>
    /// Unset leaves horizontal scrolling to its default; Scroll turns it on.
    /// </summary>
    public enum HorizontalScrollEnum
    {
        Unset,
		Scroll
	}
}
