/*
 * Holds two string constants for tab render values, Default and gxui.
 */
namespace GarmeLin.SELDAZO.Common
{
    public static class ITabsRenderValues
    {
        public const string Default = "Default";
        public const string gxui = "gxui";
    }
}
