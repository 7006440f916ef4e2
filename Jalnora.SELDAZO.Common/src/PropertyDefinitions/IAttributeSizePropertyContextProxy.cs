/*
 * Given a property bag, reports whether defaults load from the typed object and returns the
 * based-on KBObject.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public interface IAttributeSizePropertyContextProxy
    {
        bool ShouldLoadDefaultFromTypedObject(IPropertyBag properties);
        KBObject GetBasedOnKBObject(IPropertyBag properties);
    }
}
