/*
 * Declares a singleton property holding an IncludeAggregation_Enum value, plus nested resolvers
 * that default it to none and make it visible only when the element's data type is numeric, read
 * from attribute or else basedOn.
 */
using System;
using Artech.Common.Framework.Diagnostics;
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        /// <summary>
        /// One shared instance; PropertyDefinition exposes that instance's Definition cast to
        /// PropDefinition.
        /// </summary>
        public static IncludeAggregationProperty Instance { get; }= new IncludeAggregationProperty();
        public static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;

        class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names of the two properties the resolvers read, returned unchanged by
            /// GetDependencies.
            /// </summary>
            static readonly string[] dependencies = { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.none;
                return true;
            }

            /// <summary>
            /// Hidden when neither attribute nor basedOn is set, or when the resolved type is
            /// anything other than NUMERIC.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                        ITypedObject attribute = GetDataType(properties);
                return attribute != null && attribute.Type == eDBType.NUMERIC;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                // attribute takes precedence; basedOn is consulted only when attribute is null.
                ITypedObject att = properties.GetPropertyValue<ITypedObject>("attribute");
                if (att == null)
                    att = properties.GetPropertyValue<ITypedObject>("basedOn");
                return att;
            }
        }
    }
}
