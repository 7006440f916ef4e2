/*
 * Three filter modes a node can have: none, common or hidden.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum FiltersType_Enum
    {
        NoFilters,
        HasCommonFilters,
        HiddenFilters
    }
}
