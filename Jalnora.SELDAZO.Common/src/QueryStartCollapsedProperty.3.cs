/*
 * Defines a boolean property shown only when a query title is set and the query is collapsible;
 * its visibility resolver reads both values from the same property bag.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common
{
	public class QueryStartCollapsedProperty : Property<bool>
	{
		private static readonly QueryStartCollapsedProperty instance;
		private static readonly string[] dependencies;

		public static QueryStartCollapsedProperty Instance { get { return instance; } }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		static QueryStartCollapsedProperty()
		{
			instance = new QueryStartCollapsedProperty();
			// Reads the title and collapsible property instances, so both must be creatable here;
			// their names form the visibility dependencies.
			dependencies = new string[]{QueryTitleProperty.Instance.Name, QueryCollapsibleProperty.Instance.Name};
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// A null or empty title hides the property whatever the collapsible value.
				return ! string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) && QueryCollapsibleProperty.Instance.GetValue(properties);
			}
		}
	}
}
