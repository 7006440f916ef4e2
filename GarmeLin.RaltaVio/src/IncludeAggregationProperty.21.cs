/*
 * Defines a property whose value is an IncludeAggregation_Enum, exposed through one shared
 * instance whose definition is also reachable statically. A nested resolver class defaults the
 * value to KeepOriginal. It shows the property only when the element's data type is character,
 * reading that type from "attribute" and falling back to "basedOn".
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();

		public static PropDefinition PropertyDefinition => Instance.Definition;

		#region Resolvers

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IDefaultResolver
		{
			/// <summary>
			/// Names the two properties that GetDataType reads, returned from GetDependencies.
			/// </summary>
			private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

			public string[] GetDependencies() => dependencies;
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = IncludeAggregation_Enum.KeepOriginal;
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject attribute = GetDataType(properties);
				// A null result, with neither property set, hides the property.
				return attribute != null && attribute.Type == eDBType.CHARACTER;
			}
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				//
				// By default, resolves type using the "attribute" property.
				//
				ITypedObject attr = properties.GetPropertyValue<ITypedObject>("attribute");

				if (null == attr)
				{
					//
					// If attribute isn't specified (e.g. in patterns which don't require it), take the "basedOn" property.
					//
					attr = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return attr;
			}
		}
		#endregion


	}
}
