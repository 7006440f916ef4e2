/*
 * Boolean read-only check for a property, given its name and its property bag.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeIsReadonlyProperty
    {
        bool IsReadonlyProperty(string propertyName, IPropertyBag propertyBag);
    }
}
