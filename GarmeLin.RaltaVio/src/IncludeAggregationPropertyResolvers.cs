/*
 * Defines a singleton property holding an IncludeAggregation_Enum value, with resolvers that
 * default it to None and show it only when the element's attribute, or failing that its basedOn
 * object, has a numeric type.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();
        public static PropDefinition PropertyDefinition => Instance.Definition;

        class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names the two properties GetDataType reads, which are the inputs that visibility
            /// depends on.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.None;
                // Returning true reports that a default was supplied.
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataTypeObject = this.GetDataType(properties);
                // The property is hidden when neither property holds a typed object, as well as
                // for non-numeric types.
                return dataTypeObject != null && dataTypeObject.Type == eDBType.NUMERIC;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject result = null;

                // The loop runs once because each branch breaks, so attribute takes precedence
                // over basedOn, and the result is null when both are empty.
                while (true)
                {
                    result = properties.GetPropertyValue<ITypedObject>("attribute");
                    if (result != null)
                        break;

                    result = properties.GetPropertyValue<ITypedObject>("basedOn");
                    if (result != null)
                        break;

                    result = null;
                    break;
                }

                return result;
            }
        }
    }
}
