/*
 * Extension method that finds the domain behind a proxy's based-on object. A Domain is returned
 * directly, an Attribute yields its DomainBasedOn, and any other object, or an attribute with no
 * domain, gives null.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public static class PillContextProxyHelper
    {
        public static Domain GetBasedOnDomain(this IPillPropertiesContextProxy proxy, IPropertyBag properties)
        {
            ITypedObject typedObject = proxy.GetBasedOnObject(properties);
            Domain basedOnDomain = typedObject as Domain;
            if (basedOnDomain != null)
                return basedOnDomain;

            Attribute basedOnAttribute = typedObject as Attribute;
            if (basedOnAttribute != null && basedOnAttribute.DomainBasedOn != null)
                return basedOnAttribute.DomainBasedOn;

            return null;
        }
    }
}
