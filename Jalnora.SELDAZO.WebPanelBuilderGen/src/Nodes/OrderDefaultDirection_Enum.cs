/*
 * Default sort direction for an order: ascending or descending only.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public enum OrderDefaultDirection_Enum
    {
        Ascending,
        Descending
    }
}
