/*
 * Defines a single shared property definition for including aggregation, derived from the SELDAZO
 * base definition. The static constructor builds the one instance. Its private constructor gives a
 * single resolver object both the visibility role and the default-value role. The resolver makes
 * the property visible only when the typed object read from "attribute", or from "basedOn" as a
 * fallback, has data type code 4, and its default is the enum's default value.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;

#pragma warning disable 1591
namespace GarmeLin.RaltaVio
{
	public class IncludeAggregationProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.IncludeAggregationProperty
	{
		/// <summary>
		/// Assigned once, in the static constructor, and then returned by Instance.
		/// </summary>
		private static IncludeAggregationProperty instance;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static IncludeAggregationProperty()
		{
			instance = new IncludeAggregationProperty();
		}

		// The shared property ("includeAggregation"), with the resolvers below.
		private IncludeAggregationProperty()
		{
			// One resolver object fills both the visibility role and the default role.
			IncludeAggregationPropertyResolvers resolvers = new IncludeAggregationPropertyResolvers();
			VisibleResolver = resolvers;
			DefaultResolver = resolvers;
		}

		public static IncludeAggregationProperty Instance { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get
		{ return instance; } }

		/// <summary>
		/// Gives callers the definition of the shared instance without their needing the instance
		/// itself.
		/// </summary>
		public static PropDefinition PropertyDefinition { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get
		{ return Instance.Definition; } }

		private class IncludeAggregationPropertyResolvers : IVisibleResolver, IResolver, IDefaultResolver
		{
			/// <summary>
			/// These are the two property keys that GetDataType reads to decide visibility.
			/// </summary>
			private static string[] dependencies = new string[]{"attribute", "basedOn"};

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				// Always returns true, so a default is supplied in every case.
				value = default(Jalnora.SELDAZO.Common.IncludeAggregation_Enum);
				return true;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
			{
				ITypedObject dataType = GetDataType(properties);
				// The property is hidden when neither key yields a typed object, or when that
				// object's type is not code 4.
				return (dataType != null && dataType.Type == (Artech.Genexus.Common.eDBType)4);
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			private Artech.Genexus.Common.ITypedObject GetDataType(IPropertyBag properties)
			{
				// "attribute" takes precedence, and "basedOn" is read only when "attribute" gives
				// null.
				ITypedObject result = properties.GetPropertyValue<Artech.Genexus.Common.ITypedObject>("attribute");
				if (result == null)
				{
					result = properties.GetPropertyValue<Artech.Genexus.Common.ITypedObject>("basedOn");
				}
				return result;
			}

		}
	}

}
#pragma warning restore 1591
