/*
 * A number source read through GetNextNumber, with ResetAutoNumber to restart the numbering.
 */
namespace GarmeLin.SELDAZO.Common
{
    public interface IManagerSecurity
    {
        int GetNextNumber { get; }

        void ResetAutoNumber();
    }
}
