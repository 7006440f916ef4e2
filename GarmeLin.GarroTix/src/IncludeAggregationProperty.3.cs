/*
 * Defines a property holding an IncludeAggregation_Enum value, whose default and visibility come
 * from a nested resolver. The resolver reads the "attribute" typed object from the property bag
 * and falls back to "basedOn" when that is null. It shows the property only for NUMERIC or
 * NUMERIC_NET types and always defaults to Always. A single lazily created instance serves the
 * property definition.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// These names match the two values that GetDataType reads, so visibility is tied to
            /// changes in either of them.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.Always;
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject attribute = GetDataType(properties);
                if (attribute != null)
                {
                    // For example, an attribute of type NUMERIC shows the property, while a
                    // VARCHAR one hides it.
                    return attribute.Type == eDBType.NUMERIC || attribute.Type == eDBType.NUMERIC_NET;
                }
                return false;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject attribute = null;
                attribute = properties.GetPropertyValue<ITypedObject>("attribute");
                // "attribute" wins when both values are set, and "basedOn" is read only if it is
                // null; when both are null, IsVisible returns false.
                if (attribute == null)
                {
                    attribute = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return attribute;
            }

        }

        #region Singleton
        public static IncludeAggregationProperty Instance
        {
            get { return Nested.instance; }
        }

        private class Nested
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static Nested()
            {
            }

            /// <summary>
            /// The instance is built on the first read of Instance, which is the first access to
            /// Nested.
            /// </summary>
            internal static readonly IncludeAggregationProperty instance = new IncludeAggregationProperty();
        }
        #endregion

        /// <summary>
        /// Property definition
        /// </summary>
        static public PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
    }
}
