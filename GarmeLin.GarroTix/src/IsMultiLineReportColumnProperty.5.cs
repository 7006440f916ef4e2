/*
 * Defines a boolean report-column property that says whether a column spans several lines. A
 * nested resolver first checks UseInReport and then reads the typed object from "attribute",
 * falling back to "basedOn". It shows the property only for VARCHAR, LONGVARCHAR or CHARACTER
 * types. When visible, the default is true for lengths over 80; otherwise it is false. A single
 * lazily created instance serves the property definition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
    public class IsMultiLineReportColumnProperty : Property<bool>
    {
        private class resolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// UseInReport is listed because GetDataType returns null when it is false, which hides
            /// the property and forces a false default.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "UseInReport", "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                if (IsVisible(properties))
                {
                    ITypedObject attribute = GetDataType(properties);
                    // IsVisible has just confirmed a non-null attribute, so reading Length is
                    // guarded; a VARCHAR of length 100 defaults to true, and a CHARACTER of length
                    // 80 defaults to false.
                    value = attribute.Length > 80;
                }
                else
                {
                    // Hidden cases default to false, including numeric types, missing types and
                    // UseInReport being false.
                    value = false;
                }
                
                return true;
            }

            /// <summary>
            /// Only character, varchar and long varchar types can wrap; anything else, or no
            /// type, hides the property.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject attribute = GetDataType(properties);
                if (attribute != null)
                {
                    if (attribute.Type == eDBType.VARCHAR)
                    {
                        return true;
                    }
                    if (attribute.Type == eDBType.LONGVARCHAR)
                    {
                        return true;
                    }
                    if (attribute.Type == eDBType.CHARACTER)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }

            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject attribute = null;
                // The type lookup happens only for columns used in a report; otherwise the null
                // result hides the property.
                if (properties.GetPropertyValue<bool>("UseInReport"))
                {
                    // "attribute" is read as a Jalnora.Genexus.Common.Objects.Attribute, while
                    // "basedOn" is read as a plain ITypedObject.
                    attribute = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");
                    if (attribute == null)
                    {
                        attribute = properties.GetPropertyValue<ITypedObject>("basedOn");
                    }
                }
                return attribute;
            }
        }

        #region Singleton
        public static IsMultiLineReportColumnProperty Instance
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
            internal static readonly IsMultiLineReportColumnProperty instance = new IsMultiLineReportColumnProperty();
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
