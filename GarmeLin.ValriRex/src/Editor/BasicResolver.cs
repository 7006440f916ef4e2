/*
 * Decides whether pattern-editor properties are shown and, for alternate text, which default value
 * they get. The first two resolvers hide a property when the owning element's parent has type
 * "Attributes"; the second also requires the bag's own "visible" property to be true. The two
 * alternate-text resolvers show the property only for BLOB-typed attributes, or for variables
 * based on a BLOB domain or attribute. Their GetDefaultValue first reruns IsVisible, then resolves
 * the "description" property through DynamicDescriptionResolver against the owning pattern
 * instance's model.
 */
using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

using Artech.Packages.Patterns.Objects;

using Artech.Udm.Framework;

using System;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
    public class AttributeNoSkipResolver : IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion

        #region IVisibleResolver Members

        public bool IsVisible(IPropertyBag properties)
        {
            // Precondition: the bag must be a PropertyManager owned by a
            // PatternInstanceElementAttributes; if either as-cast yields null, the next line
            // throws NullReferenceException.
            PatternInstanceElementAttributes patternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;

            // Visible unless the parent element's type is exactly "Attributes"; C# string
            // inequality is ordinal and case-sensitive, so "attributes" would still count as
            // visible.
            return patternInstanceElementAttributes.Element.Parent.Type != "Attributes";
        }

        #endregion
    }

    public class AttributeDescriptionClassResolver : IVisibleResolver
    {
        #region IResolver Members

        public string[] GetDependencies()
        {
            // Lists "visible" because IsVisible reads that property from the same bag.
            return new string[] { "visible" };
        }

        #endregion

        #region IVisibleResolver Members

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes myElement = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            // Both conditions must hold: a false "visible" hides the property whatever the parent
            // is, and a parent of type "Attributes" hides it even when "visible" is true.
            return properties.GetPropertyValue<bool>("visible") && myElement.Element.Parent.Type != "Attributes";
        }

        #endregion
    }

    public class AttributeAlternateTextResolver : IVisibleResolver, IDefaultResolver
    {
        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(IPropertyBag properties)
        {
            Artech.Genexus.Common.Objects.Attribute basedOnAttribute = properties.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");

            // A missing "attribute" value counts as hidden, so GetDefaultValue then supplies no
            // default.
            return (basedOnAttribute != null && basedOnAttribute.Type == eDBType.BLOB);
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            // Only visible (BLOB) cases get a default; otherwise value stays null and the method
            // returns false.
            if (IsVisible(properties))
            {
                PatternInstance PatternInstance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
                value = LanviRa.Utils.DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), PatternInstance.Model);
            }
            // True exactly when the description lookup produced a non-null value.
            return value != null;
        }
    }

    public class VariableAlternateTextResolver : IVisibleResolver, IDefaultResolver
    {
        public string[] GetDependencies()
        {
            return new string[] { "basedOn" };
        }

        public bool IsVisible(IPropertyBag properties)
        {
            KBObject basedOn = properties.GetPropertyValue<KBObject>("basedOn");

            // Only a Domain or an Attribute can make this visible; null or any other kind of
            // KBObject hides the property.
            if (basedOn != null)
            {
                if (basedOn is Artech.Genexus.Common.Objects.Domain)
                {
                    return ((Artech.Genexus.Common.Objects.Domain)basedOn).Type == eDBType.BLOB;
                }
                else if (basedOn is Artech.Genexus.Common.Objects.Attribute)
                {
                    return ((Artech.Genexus.Common.Objects.Attribute)basedOn).Type == eDBType.BLOB;
                }
                else
                    return false;
            }
            return false;
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            if (IsVisible(properties))
            {
               // Same owner lookup as the attribute resolver: the element's Instance must be a
               // PatternInstance, or reading Model throws.
               PatternInstance PatternInstance = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;

                value = LanviRa.Utils.DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"),PatternInstance.Model);
            }

            return value != null;
        }
    }
}
