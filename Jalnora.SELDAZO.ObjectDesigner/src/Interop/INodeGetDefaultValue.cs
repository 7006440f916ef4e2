/*
 * Try-style lookup: the bool result tells whether the out value was produced for that property.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeGetDefaultValue
    {
        bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value);
    }
}
