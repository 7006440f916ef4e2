/*
 * Chooses the scroll bar default for layout content. While pagingMode is InfiniteScrolling, the
 * property is visible and GridResolverHelper computes the default from the edit mode and layout
 * reference properties named there. Otherwise the property is hidden and defaults to Grid.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	class LayoutContentScrollBarResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			if (this.IsVisible(properties))
			{
				return GridResolverHelper.GetScrollBarDefaultValue(properties, out value
																  , "EditMode"
																  , "Master Detail"
																  , "ResponsiveLayoutObjectReference"
																  , "MasterDetailResponsiveLayoutObjectReference");
			}
			else
			{
				value = "Grid";
				return true;
			}			
		}
		public string[] GetDependencies()
		{
			return new string[] { "pagingMode" };
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).GetPropertyValue<string>("pagingMode") == "InfiniteScrolling";
		}
	}
}
