/*
 * Defines a singleton property over IncludeAggregation_Enum whose nested resolver supplies its
 * default and its visibility. The resolver takes the type from "attribute", falling back to
 * "basedOn", and shows the property only for DATE. With neither value set, the property stays
 * visible.
 */
using System;

using Artech.Common.Helpers.Attributes;
using Artech.Common.Helpers.Design;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
		{
			/// <summary>
			/// Names the two bag properties that GetDataType reads.
			/// </summary>
			private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// The default is Month, and returning true signals that a value is supplied.
				value = IncludeAggregation_Enum.Month;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				
				if (dataType != null)
					return (dataType.Type == eDBType.DATE);

				return true;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				ITypedObject dataType = null;
				// "attribute" takes precedence; "basedOn" is consulted only when it is null.
				ITypedObject attribute = properties.GetPropertyValue<ITypedObject>("attribute");
				if (attribute != null)
				{
					return attribute;
				}
				ITypedObject domain = properties.GetPropertyValue<ITypedObject>("basedOn");
				if (domain != null)
				{
					return domain;
				}
				return dataType;
			}
		}
	}
}
