/*
 * Declares a single shared boolean property that marks a report column as multi-line. Its resolver
 * class looks up the column's type only when UseInReport is true, taking attribute before basedOn.
 * It shows the property only for LONGVARCHAR, CHARACTER or VARCHAR types. The default follows
 * visibility: false when hidden, otherwise true only for lengths over 80. The static constructor
 * creates Instance, and PropertyDefinition returns its Definition.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace GarmeLin.GarroTix 
{
    public class IsMultiLineReportColumnProperty : Property<bool>
    {
        private class resolvers : IVisibleResolver, IResolver, IDefaultResolver
        {
            /// <summary>
            /// UseInReport is listed alongside attribute and basedOn because GetDataType reads all
            /// three.
            /// </summary>
            private static readonly string[] dependencies;

            static resolvers()
            {
                dependencies = new[] { "UseInReport", 
                                       "attribute",
                                       "basedOn"};
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }


            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                ITypedObject dataType = GetDataType(properties);

                value = false;
                // Example: a visible VARCHAR of length 100 defaults to true and one of length 80
                // to false. IsVisible returns true only when dataType is non-null, so reading
                // Length here cannot hit a null.
                if(IsVisible(properties))
                    value = dataType.Length > 80;

                return true;
            }

            //si es chr, varchar o memo y visible
            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject dataType = GetDataType(properties);

                return dataType != null && ((dataType.Type == eDBType.LONGVARCHAR) ||
                                            (dataType.Type == eDBType.CHARACTER) ||
                                            (dataType.Type == eDBType.VARCHAR));
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                bool useInReport = properties.GetPropertyValue<bool>("UseInReport");
                ITypedObject dataType;
                // When the column is not used in the report, the type counts as absent, which
                // hides the property and forces a false default.
                if(!useInReport)
                    dataType = null;
                else
                {
                    // Get attribute first, basedon after
                    dataType = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");
                    if (dataType == null)
                        dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
                }

                return dataType;
            }
        }

        static IsMultiLineReportColumnProperty()
        {
            Instance = new IsMultiLineReportColumnProperty();
            
        }

        public static IsMultiLineReportColumnProperty Instance { get; private set; }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
