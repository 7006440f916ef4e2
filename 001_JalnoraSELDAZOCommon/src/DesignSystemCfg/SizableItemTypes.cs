// Project gap written from its callers (CfgItem, SizableItem): the kinds of sizable design system items,
// stored by name in the configuration file's "type" attribute.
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
