/*
 * Contract returning the available class names as a plain string array.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IGetAvailableConditionalColumnClasses
    {
        string[] GetAvailableClasses();
    }
}
