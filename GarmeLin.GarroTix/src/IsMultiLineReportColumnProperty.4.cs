/*
 * Defines a singleton boolean property for report columns. Its resolver makes the property visible
 * only for CHARACTER, LONGVARCHAR or VARCHAR types, and defaults it to true when that type's
 * length exceeds 80. The type is looked up only while UseInReport is true, from "attribute" first
 * and "basedOn" second. With UseInReport false the property is therefore hidden and defaults to
 * false.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Common.Helpers.Dependencies;
using Artech.Architecture.Common.Objects.Properties;

namespace GarmeLin.GarroTix
{
	public class IsMultiLineReportColumnProperty : LanviRa.Utils.Property<bool>
	{
        public static IsMultiLineReportColumnProperty Instance { get; } = new IsMultiLineReportColumnProperty();
        public static Jalnora.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

        private class resolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// These are the three properties that GetDataType reads.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "UseInReport", "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
				// IsVisible has already confirmed a non-null type, so dataType.Length below cannot
				// be reached with a null type.
				if (IsVisible(properties))
				{
					var dataType = GetDataType(properties);
					// The comparison is strict: a VARCHAR of length 100 defaults to true, and a
					// CHARACTER of length 80 defaults to false.
					value = dataType.Length > 80;
				}
				else
				{
					value = false;
				}
                return true;
            }

            public bool IsVisible(IPropertyBag properties)
            {
				ITypedObject dataType = GetDataType(properties);
				if (dataType != null)
				{
					if (dataType.Type == eDBType.CHARACTER || dataType.Type == eDBType.LONGVARCHAR)
					{
						return true;
					}
					else
					{
						// Any other type, NUMERIC for example, returns false here.
						return dataType.Type == eDBType.VARCHAR;
					}
				}
				else
				{
					return false;
				}
			}

            private ITypedObject GetDataType(IPropertyBag properties)
            {
				ITypedObject dataType = null;
				// When UseInReport is false, neither type property is consulted and null is
				// returned.
				if (properties.GetPropertyValue<bool>("UseInReport"))
				{
					// "attribute" is read as an Attribute rather than an ITypedObject, and
					// "basedOn" is used only when this yields null.
					dataType = properties.GetPropertyValue<Jalnora.Genexus.Common.Objects.Attribute>("attribute");
					if (dataType == null)
					{
						dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
					}
				}
				return dataType;
            }
        }
    }
}
