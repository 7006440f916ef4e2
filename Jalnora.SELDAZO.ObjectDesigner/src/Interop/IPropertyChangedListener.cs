/*
 * Callback that receives only the changed property's name, with no old or new value.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IPropertyChangedListener
    {
        void PropertyChanged(string name);
    }
}
