/*
 * Sets the grid's ScrollBar property: it is visible only when the owning element's pagingMode is
 * "InfiniteScrolling", and then its default comes from the shared grid helper; otherwise it
 * defaults to "Grid".
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
namespace GarmeLin.GarroTix.Editor
{
	// Establece el valor de la propiedad ScrollBar
	// de la grilla
	class ScrolLBarResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			if (IsVisible(properties))
			{
				return GridResolverHelper.GetScrollBarDefaultValue(properties, out value,
					"EditMode", "Master Detail",
					"ResponsiveLayoutObjectReference", "MasterDetailResponsiveLayoutObjectReference");
			}
			else
			{
				value = "Grid";
				return true;
			}
		}

		public string[] GetDependencies()
		{
			// Matches the only property that IsVisible reads.
			return new string[] { "pagingMode" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			// Reads pagingMode from the element that owns the property bag, not from the bag
			// itself.
			PatternInstanceElementAttributes elementAttribute = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			return elementAttribute.GetPropertyValue<string>("pagingMode") == "InfiniteScrolling";
		}
	}
}
