/*
 * Checks a property name and a candidate value, with no property bag, and returns a bool.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeUIValidator
    {
        bool Validate(string propName, object value);
    }
}
