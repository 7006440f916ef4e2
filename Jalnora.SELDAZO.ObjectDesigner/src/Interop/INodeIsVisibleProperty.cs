/*
 * Boolean visibility check for a property, given its name and its property bag.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeIsVisibleProperty
    {
        bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag);
    }
}
