/*
 * Defines a singleton property of the include-aggregation enum. Its nested resolver defaults the
 * property to Automatic and shows it only when the resolved typed object is a DATETIME. The typed
 * object is the "attribute" value when present, otherwise "basedOn". Both keys are listed as
 * dependencies.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty :  Property<IncludeAggregation_Enum>
    {
        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            /// <summary>
            /// Names the two bag keys that GetDataType reads. The same static array is returned on
            /// every call.
            /// </summary>
            static string[] dependencies = { "attribute", "basedOn" };
            public string[] GetDependencies()
            {
                return dependencies;
            }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.Automatic;
                
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);
                // If neither "attribute" nor "basedOn" is set, dataType is null and the property
                // stays hidden.
                return (dataType != null ? dataType.Type == eDBType.DATETIME : false);
                 
            }
            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject dType;

                var attribute = properties.GetPropertyValue<ITypedObject>("attribute");

                // "attribute" takes precedence, so "basedOn" is consulted only when no attribute
                // is set.
                if (attribute != null)
                    dType = attribute;
                else
                    dType = properties.GetPropertyValue<ITypedObject>("basedOn");

                return dType;
            }
        }

        /// <summary>
        /// Created once when the class is initialized, and PropertyDefinition exposes this
        /// instance's Definition.
        /// </summary>
        public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }
    }
}
