/*
 * A tree node with a parent and an owning instance; it can be cloned and returns typed data
 * through GetInstance.
 */
using Artech.Common.Collections;
namespace GarmeLin.SELDAZO.Common
{
    public interface IK2BInstanceElement
    {
        TData GetInstance<TData>() where TData : class;

        IK2BInstanceElement Parent { get; }

        IK2BInstanceElement Clone();

        IK2BInstance Instance { get; }
    }
}
