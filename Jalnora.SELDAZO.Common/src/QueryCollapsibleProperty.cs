/*
 * Defines the shared collapsible flag, which defaults to false and is visible only while the query
 * title is non-empty.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class QueryCollapsibleProperty : Property<bool>
	{
		public static PropDefinition PropertyDefinition => Instance.Definition;

		protected QueryCollapsibleProperty() : base("collapsible", "Collapsible")
		{
			Category = PropertyNames.ComponentDefinitionCategory;
			Description = "Determines if the component containing the query viewer will be collapsible in runtime.";
			DefaultValue = false;
			VisibleResolver = new LocalVisibleResolver();
		}

		public static QueryCollapsibleProperty Instance { get; } = new QueryCollapsibleProperty();

		/// <summary>
		/// The resolver reads this field each time GetDependencies is called, not when the resolver
		/// is constructed.
		/// </summary>
		static string[] dependencies = new[] { QueryTitleProperty.Instance.Name };
		class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// An empty or null title hides the flag, while a title such as Sales shows it.
				return string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) == false;
			}
		}
	}
}
