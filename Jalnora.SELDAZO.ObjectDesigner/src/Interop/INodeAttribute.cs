// Its caller (006 WebPanelDesignerVersionAdapter) takes the names of a stored node's XML attributes from its members
// with nameof.
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// The attributes every stored designer node may carry.
    /// </summary>
    public interface INodeAttribute
    {
        string InternalName { get; }

        bool Enable { get; }

        bool Readonly { get; }
    }
}
