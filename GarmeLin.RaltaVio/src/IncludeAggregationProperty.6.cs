/*
 * Defines a single shared property holding an IncludeAggregation_Enum value, with its default and
 * visibility given by a nested resolver. The resolver defaults the value to IncludeFirst. It shows
 * the property only when the element's data type is character, reading "attribute" first and
 * "basedOn" as a fallback. Both names are returned as dependencies.
 */
using System;

using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// This static array is shared by all resolver instances and returned without a copy.
            /// </summary>
            static string[] dependencies = new string[2] { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.IncludeFirst;
                return true;
            }

            /// <summary>
            /// Example: a numeric "attribute" hides the property even when "basedOn" is character,
            /// because the fallback is used only when "attribute" is null.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {

                ITypedObject dataType = GetDataType(properties);


                return(dataType != null && dataType.Type == eDBType.CHARACTER);
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject dataType = properties.GetPropertyValue<ITypedObject>("attribute");
                if (dataType == null)
                {
                    dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return dataType;
            }
        }

        /// <summary>
        /// Created during type initialization. Instance returns this object, and PropertyDefinition
        /// returns its Definition.
        /// </summary>
        private static IncludeAggregationProperty instance = new IncludeAggregationProperty();

        public static IncludeAggregationProperty Instance
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Instance.Definition; }
        }
    }
}
