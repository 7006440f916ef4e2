/*
 * Defines a singleton boolean property for report columns that marks them multi-line. The nested
 * resolver shows the property only for character-typed columns. When visible, its default is true
 * if the column length exceeds 80, and when hidden the default is false. The column type is taken
 * from "attribute" when UseInReport is set, and otherwise from "basedOn".
 */
using System;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Storage;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Diagnostics;

namespace GarmeLin.GarroTix
{
    public class IsMultiLineReportColumnProperty : LanviRa.Utils.Property<bool>
    {
        /// <summary>
        /// Single shared instance; PropertyDefinition exposes its Definition.
        /// </summary>
        private static readonly IsMultiLineReportColumnProperty instance = new IsMultiLineReportColumnProperty();

        public static IsMultiLineReportColumnProperty Instance { get { return instance; } }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }

        private class resolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Names of the three properties the resolver reads to compute visibility and the
            /// default.
            /// </summary>
            private static string[] dependencies = new string[] { "UseInReport", "attribute", "basedOn" };
            public string[] GetDependencies() { return dependencies; }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                if (IsVisible(properties))
                {
                    ITypedObject columnType = GetDataType(properties);
                    // For example, a VARCHAR(100) column defaults to true and a CHARACTER(80)
                    // column to false.
                    value = columnType.Length > 80;
                }
                else
                {
                    value = false;
                }
                // Returning true reports that a default was supplied in both branches.
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                ITypedObject columnType = GetDataType(properties);
                // Only CHARACTER, VARCHAR and LONGVARCHAR make it visible; a missing type hides
                // it.
                if (columnType != null && (columnType.Type == eDBType.CHARACTER ||
                    columnType.Type == eDBType.VARCHAR ||
                    columnType.Type == eDBType.LONGVARCHAR))
                {
                    return true;
                }
                return false;
            }


            private ITypedObject GetDataType(IPropertyBag properties)
            {
                ITypedObject attribute = null;
                // The "attribute" value is read only when UseInReport is true, and "basedOn" is
                // used when that yields nothing.
                if (properties.GetPropertyValue<bool>("UseInReport"))
                    attribute = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");

                if (attribute == null)
                    attribute = properties.GetPropertyValue<ITypedObject>("basedOn");

                return attribute;
            }

        }
    }
}
