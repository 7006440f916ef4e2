/*
 * Anything that holds a collection of child instance elements.
 */
using Artech.Common.Collections;
namespace GarmeLin.SELDAZO.Common
{
    public interface IK2BInstanceElementContainer
    {
        IBaseCollection<IK2BInstanceElement> IItems { get; }
    }
}
