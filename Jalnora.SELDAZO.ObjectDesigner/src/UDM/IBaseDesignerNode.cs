/*
 * Minimal node view with a name and a parent typed as the same interface.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public interface IBaseDesignerNode
    {
        string Name { get; }
        IBaseDesignerNode IParent { get; }
    }
}
