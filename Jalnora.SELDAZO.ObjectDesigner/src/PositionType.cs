/*
 * Two position kinds: Node is 0 and Property is 1.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
    public enum PositionType
    {
        Node,
        Property
    }
}
