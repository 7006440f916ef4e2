/*
 * Allowed sort directions: ascending, descending, or both of them.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum OrderDirection_Enum
    {
        Ascending,
        Descending,
        Both
    }
}
