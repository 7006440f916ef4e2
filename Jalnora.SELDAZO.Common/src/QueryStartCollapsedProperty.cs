/*
 * Defines the shared startCollapsed flag, which defaults to false and is shown only when the query
 * title is non-empty and the collapsible flag is true.
 */
using Artech.Common.Properties;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common
{
	public class QueryStartCollapsedProperty : Property<bool>
	{
		public static PropDefinition PropertyDefinition => Instance.Definition;

		protected QueryStartCollapsedProperty() : base("startCollapsed", "Start collapsed")
		{
			Category = PropertyNames.ComponentDefinitionCategory;
			Description = "Determines if the component containing the query viewer will be collapsible by default in runtime.";
			DefaultValue = false;
			VisibleResolver = new LocalVisibleResolver();

		}

		public static QueryStartCollapsedProperty Instance { get; } = new QueryStartCollapsedProperty();

		/// <summary>
		/// Lists both properties the visibility test reads, and it is read each time
		/// GetDependencies runs.
		/// </summary>
		static string[] dependencies = new[] { QueryTitleProperty.Instance.Name, QueryCollapsibleProperty.Instance.Name };
		class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// A title of Sales with collapsible false hides the flag, and the same title with
				// collapsible true shows it. The title test runs first, so collapsible is not read
				// when the title is empty.
				return string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) == false && QueryCollapsibleProperty.Instance.GetValue(properties);
			}
		}
	}
}
