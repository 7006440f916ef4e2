/*
 * Defines a single shared property named includeAggregation that holds an IncludeAggregation_Enum
 * value. A private resolver class reads a typed object from the attribute property, falling back
 * to basedOn, and shows the property only when that type is NUMERIC. The private constructor hands
 * one resolver object to both VisibleResolver and DefaultResolver. PropertyDefinition exposes the
 * Definition of the static Instance.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.GarroTix
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            /// <summary>
            /// Lists the two property names that GetDataType reads; GetDependencies hands out this
            /// same shared array on every call.
            /// </summary>
            private static readonly string[] dependencies;

            static IncludeAggregationPropertyResolvers()
            {
                dependencies = new[] { "attribute",
                                       "basedOn"};
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The default is the enum's zero value whatever the bag holds, and returning true
                // reports that a value was supplied.
                value = default(IncludeAggregation_Enum);
                return true;
            }

            //si es numerico y visible
            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);

                return dataType != null && dataType.Type == eDBType.NUMERIC;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                // Get attribute first, basedon after
                ITypedObject dataType = properties.GetPropertyValue<ITypedObject>("attribute");
                // attribute takes precedence and basedOn is read only when no attribute is set;
                // null from both makes IsVisible return false.
                if (dataType == null)
                    dataType = properties.GetPropertyValue<ITypedObject>("basedOn");

                return dataType;
            }
        }

        static IncludeAggregationProperty()
        {
            Instance = new IncludeAggregationProperty();
        }

        public static IncludeAggregationProperty Instance { get; private set; }

        // The constructor Instance calls; the stored name is the
        // one 008's AggregateByProperty reads (PatternKeys.AttributeProperty_includeAggregation).
        private IncludeAggregationProperty() : base("includeAggregation", "Include aggregation")
        {
            var resolvers = new IncludeAggregationPropertyResolvers();
            VisibleResolver = resolvers;
            DefaultResolver = resolvers;
        }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
