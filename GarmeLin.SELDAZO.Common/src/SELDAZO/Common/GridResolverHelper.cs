/*
 * Finds a grid's default scroll bar value. The grid's edit mode picks which layout property to
 * read, and the layout object that property references supplies the value, with "Grid" used when
 * no layout is set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common
{
	public static class GridResolverHelper
	{
		public static bool GetScrollBarDefaultValue(IPropertyBag properties, out object value, string editModeProperty, string masterDetailEditMode, string defaultLayout, string masterDetailLayout)
		{
			// If properties is not a PropertyManager owned by element attributes, an as-cast
			// yields null and this line throws. The owning element's parent is taken as the grid.
			PatternInstanceElement gridElement = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Parent;

			if (gridElement.Attributes.GetPropertyValue<string>(editModeProperty) == masterDetailEditMode)
			{
				return GridResolverHelper.GetScrollBarDefaultValue(out value, masterDetailLayout, gridElement);
			}
			else
			{
				return GridResolverHelper.GetScrollBarDefaultValue(out value, defaultLayout, gridElement);
			}
		}

		public static bool GetScrollBarDefaultValue(out object value, string defaultLayout, PatternInstanceElement gridElement)
		{
			KBObjectReference t = gridElement.Attributes.GetPropertyValue<KBObjectReference>(defaultLayout);
			if (t != null && t.EntityKey != null)
			{
				value = LayoutObjectCache.GetLayoutObject(t.EntityKey, gridElement.Instance.Model).InfiniteScrollingScrollBarvalue;
			}
			else
			{
				value = "Grid";
			}

			// Both overloads report success on every path, including the "Grid" fallback.
			return true;
		}
	}

}
