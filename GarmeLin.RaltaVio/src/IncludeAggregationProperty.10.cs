/*
 * Defines a property of type IncludeAggregation_Enum that is reached through a single shared
 * static instance. A nested resolver shows the property only for numeric data. It reads that data
 * type from "attribute" first and falls back to "basedOn".
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common.Editor;
using LanviRa.Utils;
using GarmeLin.K2B.Common;


namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();
        public static PropDefinition PropertyDefinition => Instance.Definition;

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Filled by the static constructor with the two property names whose values decide
            /// visibility.
            /// </summary>
            private static readonly string[] dependencies;

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Always supplies the enum's default value and reports that a default exists.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = default(IncludeAggregation_Enum);
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                var dataType = GetDataType(properties);
                // Visible only when a data type is found and it is NUMERIC; if neither property
                // holds one, the property stays hidden.
                return dataType != null && dataType.Type == eDBType.NUMERIC;
            }
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject dataType = null;
                dataType = properties.GetPropertyValue<ITypedObject>("attribute");
                if (dataType == null)
                {
                    // "basedOn" is consulted only when "attribute" gives no typed object.
                    dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return dataType;
            }

            static IncludeAggregationPropertyResolvers()
            {
                dependencies = new string[]
                {
                    "attribute",
                    "basedOn",
                };
            }
        }
    }
}
