/*
 * Parameterless node validity check that returns a bool.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IValidateNode
    {
        bool IsValid();
    }
}
