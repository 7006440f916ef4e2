/*
 * Exposes a single shared instance of a property typed by IncludeAggregation_Enum, with resolvers
 * for its default and visibility. The resolvers read the property bag's attribute value and fall
 * back to basedOn, and the property is visible only when that type is numeric.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        static IncludeAggregationProperty()
        {
            Instance = new IncludeAggregationProperty();
        }

        public static IncludeAggregationProperty Instance { get; }

        public static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            /// <summary>
            /// Lists the property names the resolver reads, so its results depend on these two
            /// values.
            /// </summary>
            private static readonly string[] dependencies;

            static IncludeAggregationPropertyResolvers()
            {
                dependencies = new string[] { "attribute", "basedOn" };
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The default is the enum's zero value, and returning true reports that a default
                // was supplied.
                value = default(IncludeAggregation_Enum);
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);
                return dataType != null && dataType.Type == eDBType.NUMERIC;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                // The attribute value takes precedence, and basedOn is consulted only when
                // attribute is null. If both are null, IsVisible returns false.
                ITypedObject typedObject = properties.GetPropertyValue<ITypedObject>("attribute");
                if (typedObject == null)
                {
                    typedObject = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return typedObject;
            }
        }
    }
}
