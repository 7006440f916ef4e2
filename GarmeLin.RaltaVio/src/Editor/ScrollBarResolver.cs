/*
 * Chooses the default scroll bar setting from the paging mode. With "pagingMode" set to
 * "InfiniteScrolling", the property is visible and GridResolverHelper computes the default from
 * "ResponsiveLayoutObjectReference" on the grid element. In any other mode the property is hidden
 * and defaults to "Grid". "pagingMode" is the dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using System.ComponentModel;

namespace GarmeLin.RaltaVio.Editor
{
	internal class ScrollBarResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			if (IsVisible(properties))
			{
				// The owner element's parent is passed to the helper as the grid whose layout
				// reference it reads.
				var promptGrid = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Parent;
				return GridResolverHelper.GetScrollBarDefaultValue(out value, "ResponsiveLayoutObjectReference", promptGrid);
			}
			value = "Grid";
			return true;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
				"pagingMode"
			};
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attribute = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			string pagingMode = attribute.GetPropertyValue<string>("pagingMode");
			return pagingMode == "InfiniteScrolling";
		}
	}

}
