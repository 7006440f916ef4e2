/*
 * An action column in a grid, identified by the name it returns.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IStandardGridActionColumn : IStandardGridColumn
    {
        string GetName();
    }
}
