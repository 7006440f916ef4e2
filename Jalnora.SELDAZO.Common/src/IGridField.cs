/*
 * Exposes only the name of a field shown in a grid.
 */
namespace Jalnora.SELDAZO.Common
{
    public interface IGridField
    {
        string Name { get; }
    }
}
