
/*
 * Lists four start states for collapsible advanced filters; Collapsed is zero and the default.
 */
namespace Jalnora.SELDAZO.Common
{
    public enum CollapsibleAdvancedFiltersStartState_Enum
    {
        Collapsed,
        OpenIfInUse,
        Open,
        Closed
    }
}
