/*
 * Defines a property holding an IncludeAggregation_Enum value, with one shared instance built in
 * the static constructor. The nested resolver class supplies None as the default value. It shows
 * the property only when the data type, read from "attribute" or else "basedOn", is numeric.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Resources = GarmeLin.RaltaVio.Resources;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		static IncludeAggregationProperty()
		{
			// The instance is built before Instance or PropertyDefinition can first be read.
			instance = new IncludeAggregationProperty();

		}

		new public static IncludeAggregationProperty Instance { get { return instance as IncludeAggregationProperty; } }

		public static PropDefinition PropertyDefinition
		{
			get { return Instance.Definition as PropDefinition; }
		}

		private class IncludeAggregationPropertyResolvers : IDefaultResolver, IVisibleResolver
		{
			/// <summary>
			/// These are the two keys that GetDataType reads.
			/// </summary>
			static string[] dependencies = new string[] { "attribute", "basedOn" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Returning true means a default, None, is supplied in every case.
				value = IncludeAggregation_Enum.None;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				bool isSourceTypeVisible = false;
				// When no data type is found the property stays hidden, as it does for any
				// non-numeric type.
				ITypedObject dataType = GetDataType(properties);
				if (dataType != null && dataType.Type == eDBType.NUMERIC)
					isSourceTypeVisible = true;

				return isSourceTypeVisible;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				// "attribute" is checked first, and "basedOn" is read only when "attribute" yields
				// null.
				ITypedObject dataType = properties.GetPropertyValue<ITypedObject>("attribute");
				if (dataType == null)
					dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
				return dataType;
			}
		}
	}
}
