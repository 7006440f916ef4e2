/*
 * Anything able to produce its layout as a single string.
 */
namespace GarmeLin.SELDAZO.Common
{
    public interface ILayout
    {
        string GetLayout();
    }
}
