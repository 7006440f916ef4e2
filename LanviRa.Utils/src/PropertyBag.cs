/*
 * Extension helpers for IPropertyBag. They find the bag's model through ResolverHelper, find its
 * owner when the bag is a PropertyManager, and return the pattern element when that owner is a
 * PatternInstanceElementAttributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using System;

namespace LanviRa.Utils
{
	public static class PropertyBag
	{
		public static KBModel Model(this IPropertyBag bag)
		{
			return ResolverHelper.GetModel(bag);
		}

		public static Object Owner(this IPropertyBag bag)
		{
			// A bag that is not a PropertyManager gives null.
			return Owner(bag as PropertyManager);
		}

		public static Object Owner(this PropertyManager manager)
		{
			return manager?.Owner;
		}

		public static PatternInstanceElement OwnerElement(this IPropertyBag bag)
		{
			return (bag.Owner() as PatternInstanceElementAttributes)?.Element;

		}
	}
}
