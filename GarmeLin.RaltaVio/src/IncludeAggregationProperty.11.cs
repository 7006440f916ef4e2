/*
 * Defines one shared property holding an IncludeAggregation_Enum value, together with a nested
 * resolver that supplies its dependencies, its default and its visibility. The resolver defaults
 * the value to None. It shows the property only when the element's data type is numeric, reading
 * that type from "attribute" or, failing that, from "basedOn". The two keys it reports as
 * dependencies are exactly the two properties its visibility check reads.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using GarmeLin.RaltaVio.Resources;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        /// <summary>
        /// Built once in the static constructor, so every caller of Instance and PropertyDefinition
        /// shares the same object.
        /// </summary>
        private static readonly IncludeAggregationProperty _Instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IncludeAggregationProperty()
        {
            _Instance = new IncludeAggregationProperty();
        }

        public static IncludeAggregationProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _Instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Instance.Definition; }
        }

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            private static readonly string[] dependencies;

            [MethodImpl(MethodImplOptions.NoInlining)]
            static IncludeAggregationPropertyResolvers()
            {
                // Dependencies are kept in one static array, which GetDependencies returns for
                // every call.
                dependencies = new string[] { "attribute", "basedOn" };
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                return dependencies;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The default is None for every property bag, and the method reports success in
                // all cases.
                value = IncludeAggregation_Enum.None;
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsVisible(IPropertyBag properties)
            {
                var dataType = GetDataType(properties);
                // The property is hidden for non-numeric types and when neither "attribute" nor
                // "basedOn" yields a typed object.
                return dataType != null && dataType.Type == eDBType.NUMERIC;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject dataType = null;

                // "attribute" takes precedence; "basedOn" is consulted only when "attribute"
                // yields null.
                if (dataType == null)
                    dataType = properties.GetPropertyValue<ITypedObject>("attribute");

                if (dataType == null)
                    dataType = properties.GetPropertyValue<ITypedObject>("basedOn");

                return dataType;
            }
        }
    }
}
