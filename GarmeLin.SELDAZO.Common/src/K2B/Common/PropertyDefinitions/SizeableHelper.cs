/*
 * Finds the object a sizeable element is based on, for attribute-size logic. Subclasses supply the
 * element type names and property keys. An attribute element yields its attribute, a variable
 * element yields its based-on object, and any other element yields null.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public abstract class SizeableHelper : IAttributeSizePropertyContextProxy
    {
        public Artech.Architecture.Common.Objects.KBObject GetBasedOnKBObject(IPropertyBag properties)
        {
            PatternInstanceElement patternInstanceElement = ResolversHelper.GetPatternElement(properties);
            // The element type is compared with the attribute name first and the variable name
            // second.
            if (patternInstanceElement.Type == GetAttributeElementName())
            {
                return patternInstanceElement.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>(GetAttributePropertyName());
            }
            if (patternInstanceElement.Type == GetVariableElementName())
            {
                return patternInstanceElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObject>(GetBasedOnPropertyName());
            }
            return null;
        }

        public bool ShouldLoadDefaultFromTypedObject(IPropertyBag properties)
        {
            // Always false, so this helper never has defaults loaded from the typed object.
            return false;
        }

        public abstract string GetAttributeElementName();
        public abstract string GetVariableElementName();
        public abstract string GetAttributePropertyName();
        public abstract string GetBasedOnPropertyName();

    }
}
