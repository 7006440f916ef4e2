/*
 * Defines a singleton property whose resolvers default it to None and make it visible only when
 * the element's typed object is NUMERIC.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{
	/// <summary>
	/// Holds the include-totals option for an element; the editor shows it only when the typed
	/// object it refers to is a numeric type.
	/// </summary>
	public class IncludeAggregationProperty : Property<Jalnora.SELDAZO.Common.IncludeAggregation_Enum>
	{
		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			/// <summary>
			/// Names the two properties that GetDataType reads.
			/// </summary>
			private static readonly string[] dependencies = { "attribute", "basedOn" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				var type = GetDataType(properties);
				return type != null && type.Type == eDBType.NUMERIC;
			}

			private ITypedObject GetDataType(IPropertyBag properties)
			{
				// attribute takes precedence, and basedOn is read only when attribute gives null.
				// If both are null, IsVisible returns false.
				ITypedObject compType = properties.GetPropertyValue<ITypedObject>("attribute");

				if (compType == null)
					compType = properties.GetPropertyValue<ITypedObject>("basedOn");

				return compType;
			}
		}

		public static IncludeAggregationProperty Instance { get; private set; }

		public static PropDefinition PropertyDefinition => Instance.Definition;

		static IncludeAggregationProperty()
		{
			// Created once in the static constructor; PropertyDefinition returns this instance's
			// Definition.
			Instance = new IncludeAggregationProperty();
		}
	}
}
