/*
 * Returns labels for an instance element as a reference type the caller chooses.
 */
using Jalnora.SELDAZO.Common;
namespace GarmeLin.SELDAZO.Common
{
    public interface IGetLabels
    {
        TData GetLabels<TData>(IK2BInstanceElement seldazoInstanceElement)
                    where TData : class;
    }
}
