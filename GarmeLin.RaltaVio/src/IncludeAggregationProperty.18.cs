/*
 * Defines a single shared property typed by IncludeAggregation_Enum. Its nested resolver supplies
 * the default value, the visibility rule and the keys the rule reads. The property is visible only
 * when the data type found in the bag matches AggregationDataType.
 */
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace GarmeLin.RaltaVio
{	
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		private static readonly IncludeAggregationProperty _instance;

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			private const eDBType AggregationDataType = (eDBType)4;

			/// <summary>
			/// These are the two keys GetDataType reads, reported through GetDependencies.
			/// </summary>
			private static readonly string[] dependencies = new string[] { "attribute", "basedOn" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// This always reports a default, the enum's zero value, and returns true to signal
				// that one exists.
				value = default(IncludeAggregation_Enum);
				return true;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				// When neither key holds an ITypedObject, dataType is null and the property stays
				// hidden.
				return (dataType != null) && (dataType.Type == AggregationDataType);
			}
			
			private ITypedObject GetDataType(IPropertyBag properties)
			{
				// "attribute" takes priority, and "basedOn" is read only when it yields null.
				ITypedObject dataType = properties.GetPropertyValue<ITypedObject>("attribute");

				if (dataType == null)
				{
					dataType = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return dataType;
			}
		}

		static IncludeAggregationProperty()
		{
			// This runs once, before the first use of Instance, so every caller shares one object.
			_instance = new IncludeAggregationProperty();
		}

		public static IncludeAggregationProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _instance;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This exposes the definition held by that shared instance.
				return IncludeAggregationProperty.Instance.Definition;
			}
		}  
	}
}
