/*
 * Defines a single shared property of type IncludeAggregation_Enum, with a nested class that
 * supplies both its default value and its visibility. The default is always NotSet. The property
 * is visible only when the element's data type is NUMERIC, where the type comes from the
 * "attribute" value first and from "basedOn" as the fallback. Both names are reported as the
 * resolver's dependencies.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            private static readonly string[] dependencies = new string[]
            {
                "attribute",
                "basedOn"
            };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Any property bag gets NotSet, and the method returns true without reading its
            /// contents.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.NotSet;
                return true;
            }

            /// <summary>
            /// For example, a numeric attribute makes the property visible, a date attribute hides
            /// it, and having neither value also hides it.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);
                return (dataType != null) ? dataType.Type == eDBType.NUMERIC : false;
            }

            /// <summary>
            /// basedOn is read only when attribute yields null, so a typed attribute takes
            /// precedence over basedOn.
            /// </summary>
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject objectToCheck = null;
                objectToCheck = properties.GetPropertyValue<ITypedObject>("attribute");
                if (objectToCheck == null)
                    objectToCheck = properties.GetPropertyValue<ITypedObject>("basedOn");

                return objectToCheck;
            }
        }
    }
}
