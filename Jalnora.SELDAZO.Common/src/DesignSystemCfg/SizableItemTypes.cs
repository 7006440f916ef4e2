// The kinds of sizable design system items (read by CfgItem and SizableItem), stored by name in the configuration
// file's "type" attribute.
namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
	public enum SizableItemTypes
	{
		PaddingVertical,
		MarginTop,
		MarginBottom,
		Height,
		AlignVertical,
		Font,
		FontFamily,
		FontSize,
	}
}
