/*
 * Resolves the object a datasource is based on by looking at the parent of the pattern element
 * behind the property bag. The parent's "basedOn" value is preferred, and its "attribute" value is
 * used when "basedOn" is absent. The control type is read from the bag under the key returned by
 * GetControlTypePropertyName, so that key is defined in one place.
 */
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    internal class DatasourceFromPropertyResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.DatasourceFromPropertyResolver
    {
        protected override Artech.Genexus.Common.ITypedObject GetBasedOn(IPropertyBag properties)
        {
            PatternInstanceElement element = ResolversHelper.GetPatternElement(properties);

            ITypedObject dep = null;
            if (element.Parent != null && element.Parent.Attributes != null)
                dep = element.Parent.Attributes.GetPropertyValue<ITypedObject>("basedOn");

            // A null basedOn, whether unset or because the parent or its attributes are missing,
            // leads to the attribute lookup; when there is no parent at all, the method returns
            // null instead.
            if (dep == null)
            {
                if (element.Parent == null)
                    return null;

                PropertiesObject parentAttributes = element.Parent.Attributes;
                if (parentAttributes != null)
                {
                    dep = parentAttributes.GetPropertyValue<ITypedObject>("attribute");
                }
            }

            return dep;
        }

        protected override Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum GetControlType(IPropertyBag properties)
        {
            return CommonControlInfo.LoadControlTypeEnumFromString(properties.GetPropertyValue<string>(this.GetControlTypePropertyName()));
        }

        protected override string GetControlTypePropertyName()
        {
            return "controlType";
        }

        public DatasourceFromPropertyResolver()
        {
        }
    }
}
