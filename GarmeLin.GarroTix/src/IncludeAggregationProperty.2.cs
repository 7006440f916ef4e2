/*
 * Defines a singleton property holding an IncludeAggregation_Enum value. Its nested resolver
 * defaults the value to Blank and shows the property only when the typed object read from
 * "attribute", or failing that from "basedOn", has a numeric database type.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using System;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Objects.Metadata;
using LanviRa.Utils.UI;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Architecture.Common.Objects.Properties;

namespace GarmeLin.GarroTix
{
	public class IncludeAggregationProperty : LanviRa.Utils.Property<IncludeAggregation_Enum>
	{
        public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();
        public static Jalnora.Common.Properties.PropDefinition PropertyDefinition => Instance.Definition;

        private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// These are exactly the two property names that GetDataType reads, so this list and
            /// that method must be changed together.
            /// </summary>
            private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

            public string[] GetDependencies()
            {
                return dependencies;
            }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = IncludeAggregation_Enum.Blank;
                // Returning true with Blank supplies a default whatever the bag holds, even when
                // the property is hidden.
                return true;
            }
            public bool IsVisible(IPropertyBag properties)
            {
				var dataType = GetDataType(properties);
				// If neither "attribute" nor "basedOn" is set, the property is hidden, and so is
				// it for any non-numeric type such as CHARACTER.
				return dataType != null && dataType.Type == eDBType.NUMERIC;
            }
            private ITypedObject GetDataType(IPropertyBag properties)
            {
				// "attribute" takes precedence; "basedOn" is read only when "attribute" yields
				// null.
				ITypedObject dataType = properties.GetPropertyValue<ITypedObject>("attribute");
				if (dataType == null)
				{
					dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return dataType;
            }
        }
    }
}
