/*
 * Returns a jagged string array, so each row's inner array may differ in length.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface IGetRowsCells
    {
        string[][] GetRowsCells();
    }
}
