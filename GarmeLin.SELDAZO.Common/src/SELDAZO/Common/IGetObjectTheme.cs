/*
 * Returns an object theme for an instance element as a reference type the caller chooses.
 */
using Jalnora.SELDAZO.Common;
namespace GarmeLin.SELDAZO.Common
{
    public interface IGetObjectTheme
    {
        TData GetObjectTheme<TData>(IK2BInstanceElement seldazoInstanceElement) where TData : class;
    }
}
