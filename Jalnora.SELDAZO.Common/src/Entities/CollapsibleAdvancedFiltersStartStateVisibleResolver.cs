/*
 * Shows a property only while GenerateCollapsibleAdvancedFilters is true, the inverse test of the
 * server-sorting resolver, and names that flag as its sole dependency.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
	internal class CollapsibleAdvancedFiltersStartStateVisibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "GenerateCollapsibleAdvancedFilters" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return properties.GetPropertyValue<bool>("GenerateCollapsibleAdvancedFilters");
		}
	}
}
