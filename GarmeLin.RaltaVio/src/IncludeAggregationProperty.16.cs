/*
 * Defines a singleton typed property whose nested resolvers default the value to Off. They make
 * the property visible only when the owning bag's data type is numeric. The type is read from the
 * "attribute" property, or from "basedOn" when that is null, and both names are returned as the
 * resolvers' dependencies.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System;
using System.Runtime.CompilerServices;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty:Property<IncludeAggregation_Enum>
    {
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            /// <summary>
            /// One shared static array is returned to every caller of GetDependencies.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                return dependencies;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always supplies Off and returns true, whatever the bag holds.
                value = IncludeAggregation_Enum.Off;
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsVisible(IPropertyBag properties)
            {
                // For example, with "attribute" null and "basedOn" numeric, the property is
                // visible; with both null, it is hidden.
                ITypedObject b = GetDataType(properties);
                if (b != null)
                {
                    return b.Type == eDBType.NUMERIC;
                }
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject val = properties.GetPropertyValue<ITypedObject>("attribute");
                if (val == null)
                {
                    val = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return val;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IncludeAggregationProperty()
        {
            // Created once, when the type is first used; PropertyDefinition reads its Definition
            // from this instance.
            Instance = new IncludeAggregationProperty();
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Instance.Definition;
            }
        }

        public static IncludeAggregationProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            private set;
        }
    }
}
