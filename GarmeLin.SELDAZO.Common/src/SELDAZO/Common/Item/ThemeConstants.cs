/*
 * Suffixes for building theme names: one for required attributes, one for top-placed description
 * layout.
 */
namespace GarmeLin.SELDAZO.Common.Item
{
    public static class ThemeConstants
    {
        public const string RequiredAttributeThemeNameToConcat = "_Required";
        public const string DescriptionLayoutTopThemeNameToConcat = "_Block";
    }
}
