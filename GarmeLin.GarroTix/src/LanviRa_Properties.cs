/*
 * Defines two singleton property descriptors whose private resolvers decide, from a property bag,
 * whether the property is visible and what its default value is. The aggregation property is shown
 * only for numeric data types and defaults to No. The multi-line report column property is shown
 * only for text types when the column is used in a report, and it defaults to true for lengths
 * above 80. Each resolver names the properties it reads through GetDependencies and takes the data
 * type from "attribute", falling back to "basedOn".
 */
using System;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
namespace GarmeLin.GarroTix
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        /// <summary>
        /// Created once statically; Instance and PropertyDefinition both expose this same object.
        /// </summary>
        private static readonly IncludeAggregationProperty instance = new IncludeAggregationProperty();

        public static IncludeAggregationProperty Instance
        {
            get { return instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }

        /// <summary>
        /// Pairs the visibility and default rules for the aggregation property; IsVisible uses the
        /// private GetDataType lookup below.
        /// </summary>
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names the properties whose values the visibility result depends on.
            /// </summary>
            private static readonly string[] dependencies;

            static IncludeAggregationPropertyResolvers()
            {
                dependencies = new string[]
                    {
                        "attribute"
                        ,"basedOn"
                    };
            }

            #region IResolver Members
            public string[] GetDependencies()
            {
                return dependencies;
            }

            #endregion

            #region IDefaultResolver Members

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The default is No whatever the bag holds; returning true signals that a value
                // was supplied.
                value = IncludeAggregation_Enum.No;
                return true;
            }

            #endregion

            #region IVisibleResolver Members

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);

                // Visible only for NUMERIC; a missing data type or any other type hides the
                // property.
                return dataType != null && dataType.Type == eDBType.NUMERIC;
            }
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                // "attribute" takes priority; "basedOn" is read only when the attribute value is
                // null.
                ITypedObject dataType = null;
                dataType = properties.GetPropertyValue<ITypedObject>("attribute");
                if (dataType == null)
                {
                    dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
                }
                return dataType;
            }

            #endregion
        }

    }
    public class IsMultiLineReportColumnProperty : Property<bool>
    {
        private static readonly IsMultiLineReportColumnProperty instance = new IsMultiLineReportColumnProperty();

        public static IsMultiLineReportColumnProperty Instance
        {
            get { return instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }

        private class resolvers : IVisibleResolver, IDefaultResolver
        {
            private static readonly string[] dependencies;

            static resolvers()
            {
                // "UseInReport" is listed because GetDataType returns null unless that flag is
                // true.
                dependencies = new string[] { "UseInReport", "attribute", "basedOn" };
            }
            #region IResolver Members
            public string[] GetDependencies()
            {
                return dependencies;
            }

            #endregion

            #region IDefaultResolver Members

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // IsVisible ensures dataType is non-null here. A VARCHAR of length 100 defaults to
                // true, while length 80 defaults to false; when the property is hidden, the
                // default is false.
                if (IsVisible(properties))
                {
                    ITypedObject dataType = GetDataType(properties);
                    value = dataType.Length > 80;
                }
                else
                {
                    value = false;
                }
                return true;
            }

            #endregion

            #region IVisibleResolver Members

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);
                // A null data type, including the case where UseInReport is false, hides the
                // property.
                if (dataType == null)
                {
                    return false;
                }
                // Only VARCHAR, CHARACTER and LONGVARCHAR make the property visible; every other
                // type returns false below.
                if (dataType.Type == eDBType.VARCHAR)
                {
                    return true;
                }
                if (dataType.Type == eDBType.CHARACTER)
                {
                    return true;
                }
                if (dataType.Type == eDBType.LONGVARCHAR)
                {
                    return true;
                }
                return false;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject dataType = null;
                // When UseInReport is false, neither source is read and null is returned.
                if (properties.GetPropertyValue<bool>("UseInReport"))
                {
                    // Here "attribute" is read as an Attribute rather than as an ITypedObject;
                    // when it is null, "basedOn" is tried next.
                    dataType = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");
                    if (dataType == null)
                    {
                        dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
                    }
                }
                return dataType;
            }

            #endregion

        }
    }
}
