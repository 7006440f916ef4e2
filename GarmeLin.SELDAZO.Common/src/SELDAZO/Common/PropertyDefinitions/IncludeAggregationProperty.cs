/*
 * Makes the include aggregation property visible only when the element's typed object has the data
 * type whose enum value is 4. The typed object is taken from "attribute", or from "basedOn" when
 * that is empty. The private constructor replaces the resolver set.
 */
using System.Diagnostics.CodeAnalysis;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
	public class IncludeAggregationProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.IncludeAggregationProperty
	{
		IncludeAggregationProperty()
		{
			// Swaps the inherited resolvers for the local visibility resolver.
			Resolvers = new LocalResolvers();
		}

		public static readonly IncludeAggregationProperty Instance = new IncludeAggregationProperty();

		class LocalResolvers : IVisibleResolver, IResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				ITypedObject typedObject = GetDataType(properties);
				if (typedObject == null)
				{
					// Neither property holds a typed object, so the property stays hidden.
					return false;
				}
				return typedObject.Type == (eDBType)4;
			}

			protected static ITypedObject GetDataType(IPropertyBag properties)
			{
				// The "attribute" value wins; "basedOn" is read only when it is null.
				ITypedObject typedObject = properties.GetPropertyValue<ITypedObject>("attribute");
				if (typedObject == null)
				{
					typedObject = properties.GetPropertyValue<ITypedObject>("basedOn");
				}
				return typedObject;
			}

			/// <summary>
			/// The same two names that GetDataType reads.
			/// </summary>
			public static readonly string[] dependencies = { "attribute", "basedOn" };
		}
	}
}
