/*
 * Supplies a helper; the out type parameter allows covariant assignment.
 */
namespace GarmeLin.SELDAZO.Common
{
    public interface IGetHelper<out TData>
    {
        TData GetHelper();
    }
}
