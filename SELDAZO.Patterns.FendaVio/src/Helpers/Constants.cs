/*
 * Internal string names for menu-level and included-menu variables, visible only inside this
 * assembly.
 */
namespace SELDAZO.Patterns.FendaVio.Helpers
{
    public static class Constants
    {
        internal const string MenuLevelVar = "MenuLevel";

        internal const string IncludedMenuVariable = "IncludedMenuVariable";
        
        internal const string IncludedMenuItemVariable = "IncludedMenuItemVariable";
    }
}
