/*
 * Picks a value for the model's design system family, falling back along a fixed chain of
 * families.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.Common.Resolvers
{
	public static class ValueForDesignSystemFamilyResolverHelper
    {
		public static T GetValueForModel<T>(this KBModel model, Dictionary<DesignSystemFamily, Func<T>> resolvers)
		{
			var family = GetDesignSystemFamilyFromModel(model);
			// Walks up until it reaches a family with an entry or the end of the chain; for
			// example, Modern3_2_0 with Bootstrap and Legacy entries stops at Bootstrap.
			while(!resolvers.ContainsKey(family) && DesignSystemFamilyTree.ContainsKey(family))
			{
				family = DesignSystemFamilyTree[family];
			}

			// Only the chosen delegate runs; no match yields default(T).
			return !resolvers.ContainsKey(family) ? default(T) : resolvers[family]();
		}

		public static T GetValueForModel<T>(this KBModel model, Dictionary<DesignSystemFamily, T> resolvers)
		{
			// Wraps each value in a delegate so the same walk is reused.
			return GetValueForModel(model, resolvers.Keys.ToDictionary(k => k, k => new Func<T>(() => resolvers[k])));
		}

        /// <summary>
        /// The order is Modern3_2_0, Bootstrap, SELDAZOModern, Legacy; Legacy ends it.
        /// </summary>
        private static readonly Dictionary<DesignSystemFamily, DesignSystemFamily> DesignSystemFamilyTree = new Dictionary<DesignSystemFamily, DesignSystemFamily>
        {
            [DesignSystemFamily.Modern3_2_0] = DesignSystemFamily.Bootstrap,
			[DesignSystemFamily.Bootstrap] = DesignSystemFamily.SELDAZOModern,
			[DesignSystemFamily.SELDAZOModern] = DesignSystemFamily.Legacy,
        };

        private static DesignSystemFamily GetDesignSystemFamilyFromModel(KBModel model)
        {
			var settings = SELDAZOGeneralSettings.Get(model);
            return DesignSystemFamilyProperty.Instance.GetValue(settings);
        }
    }
}
