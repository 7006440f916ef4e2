/*
 * Contract letting a node answer, for one given child, the boolean CanDeleteChild check.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface ICanDeleteChildNode
    {
        bool CanDeleteChild(BaseDesignerNode child);
    }
}
