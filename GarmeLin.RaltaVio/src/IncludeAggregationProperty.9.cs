/*
 * Defines the IncludeAggregation property as a single shared instance built in the static
 * constructor. A nested resolver gives it a default of None. It makes the property visible only
 * when the element's data type is numeric. That type is read from the "attribute" property, or
 * from "basedOn" when "attribute" is null.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using System;
using System.Runtime.CompilerServices;

namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
	{
		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			public IncludeAggregationPropertyResolvers()
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				// Lists the two property names that GetDataType reads, the inputs that visibility
				// depends on.
				return IncludeAggregationPropertyResolvers.dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always supplies a default, so a property with no value set reads as None.
				value = IncludeAggregation_Enum.None;
				return true;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				Jalnora.Genexus.Common.ITypedObject dataType = this.GetDataType(properties);
				// Hidden when neither property holds a typed object, or when the type is anything
				// other than NUMERIC.
				return dataType != null && dataType.Type == Jalnora.Genexus.Common.eDBType.NUMERIC;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private Jalnora.Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
			{
				// "attribute" takes precedence; "basedOn" is consulted only when "attribute"
				// yields null.
				Jalnora.Genexus.Common.ITypedObject typedObject = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("attribute");
				if (typedObject == null)
				{
					typedObject = properties.GetPropertyValue<Jalnora.Genexus.Common.ITypedObject>("basedOn");
				}
				return typedObject;
			}

			private static readonly string[] dependencies = new string[]
			{
				"attribute",
				"basedOn"
			};
		}

		private static readonly IncludeAggregationProperty instance;

		public static IncludeAggregationProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return IncludeAggregationProperty.instance;
			}
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Goes through Instance, so the definition belongs to the single shared instance.
				return IncludeAggregationProperty.Instance.Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static IncludeAggregationProperty()
		{
			// Runs once per application domain, so every caller of Instance shares this object.
			IncludeAggregationProperty.instance = new IncludeAggregationProperty();
		}
	}
}
