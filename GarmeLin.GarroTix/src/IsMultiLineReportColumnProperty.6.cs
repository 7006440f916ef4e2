/*
 * Defines a singleton boolean property that marks whether a report column spans several lines. It
 * applies only when "UseInReport" is true and the attribute or based-on type is long varchar,
 * varchar or blob, and its default then depends on the type's length. IsVisible and
 * GetDefaultValue both go through GetDataType, so they follow the same lookup.
 */
using System;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
    public class IsMultiLineReportColumnProperty : LanviRa.Utils.Property<bool>
    {
        public new static IsMultiLineReportColumnProperty Instance { get; } = new IsMultiLineReportColumnProperty();
        public new static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;

        private class resolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// "UseInReport" is listed with the two type sources because it gates the whole lookup.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "UseInReport", "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                Genexus.Common.ITypedObject dataType;
                if (IsVisible(properties))
                {
                    dataType = GetDataType(properties);
                    // IsVisible has returned true, so dataType is non-null here. A varchar of
                    // length 100 defaults to true, and one of length 80 or less defaults to false.
                    value = dataType.Length > 80;
                }
                else
                {
                    // Every hidden case, whether the type is missing or is any type other than the
                    // three, defaults to false.
                    value = false;
                }

                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                Genexus.Common.ITypedObject dataType;
                dataType = GetDataType(properties);
                if (dataType == null)
                {
                    return false;
                }

                if (dataType.Type == Genexus.Common.eDBType.LONGVARCHAR)
                {
                    return true;
                }

                if (dataType.Type == Genexus.Common.eDBType.VARCHAR)
                {
                    return true;
                }

                return dataType.Type == Genexus.Common.eDBType.BLOB;
            }

            private Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
            {
                Genexus.Common.ITypedObject dataType;

                dataType = null;
                // When "UseInReport" is not set, no type is looked up, so the property stays
                // hidden and defaults to false.
                if (properties.GetPropertyValue<bool>("UseInReport"))
                {
                    // The attribute is read here as an Attribute, and only a null result falls
                    // through to "basedOn".
                    dataType = properties.GetPropertyValue<Genexus.Common.Objects.Attribute>("attribute");

                    if (dataType == null)
                    {
                        dataType = properties.GetPropertyValue<Genexus.Common.ITypedObject>("basedOn");
                    }
                }

                return dataType;
            }
            public resolvers()
            {
            } 
        }
    }
}
