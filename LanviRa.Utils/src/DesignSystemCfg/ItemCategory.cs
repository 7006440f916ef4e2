/*
 * Four item categories, numbered by declaration order from Headers = 0 to Buttons = 3.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
    public enum ItemCategory
    {
        Headers,
        Grids,
        Controls,
        Buttons
    }
}
