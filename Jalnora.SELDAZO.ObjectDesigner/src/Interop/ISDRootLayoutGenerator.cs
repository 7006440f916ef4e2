/*
 * Parameterless counterpart of ISDLayoutGenerator that returns a layout string with no size or
 * root node.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface ISDRootLayoutGenerator
    {
        string GetLayout();
    }
}
