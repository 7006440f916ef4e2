/*
 * A singleton property holding an IncludeAggregation_Enum value. Its nested resolver gives the
 * default None and shows the property only when the element's data type is numeric. The type comes
 * from the attribute property, or from basedOn when attribute is empty. The static constructor
 * creates the single instance, and Instance and PropertyDefinition both return it.
 */
using System;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Common.Framework.Options;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
    public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        private static IncludeAggregationProperty instance;

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Both keys read by GetDataType; they are declared here as the properties this
            /// resolver depends on.
            /// </summary>
            private static string[] dependencies;

            static IncludeAggregationPropertyResolvers() =>
                dependencies = new string[] { "attribute", "basedOn" };

            public string[] GetDependencies() => dependencies;

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.None;
                // Returning true reports that a default was supplied, so None applies whenever no
                // value is set.
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject reference = GetDataType(properties);

                // Hidden when neither property holds a typed object, as well as for any
                // non-numeric type such as a date.
                return reference != null && reference.Type == eDBType.NUMERIC;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject reference = null;

                // Let's look at the attribute or basedOn properties
                reference = properties.GetPropertyValue<ITypedObject>("attribute");
                // attribute takes priority; basedOn is read only when attribute gives no typed
                // object.
                if (reference == null)
                {
                    reference = properties.GetPropertyValue<ITypedObject>("basedOn");
                }

                return reference;
            }
        }
        public static IncludeAggregationProperty Instance
		{
			get
			{
				return IncludeAggregationProperty.instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			get
			{
				return IncludeAggregationProperty.Instance.Definition;
			}
		}

		static IncludeAggregationProperty()
		{
		
			// Runs once on first use of the type, so Instance is set before either static getter
			// reads it.
			IncludeAggregationProperty.instance = new IncludeAggregationProperty();
		}
    }
}
