/*
 * Exposes a readable and writable WebFormGenerators_Enum choice.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface ISelectWebFormGenerator
    {
        WebFormGenerators_Enum WebFormGenerator { get; set; }
    }
}
