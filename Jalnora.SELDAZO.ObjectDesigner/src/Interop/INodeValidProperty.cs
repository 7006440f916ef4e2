/*
 * Like the UI validator, but it also receives the property bag along with the candidate value.
 */
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    public interface INodeValidProperty
    {
        bool IsValid(string propertyName, IPropertyBag propertyBag, object value);
    }
}
