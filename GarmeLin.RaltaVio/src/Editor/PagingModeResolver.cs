/*
 * Defaults the paging mode to the constant "OnePageAtATime", so true is always returned. The
 * property is shown only when the element's "page" value is greater than zero, which is why "page"
 * is the one dependency.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
	internal class PagingModeResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "OnePageAtATime";
			return value != null;
		}

		public string[] GetDependencies()
		{
			return new string[]
			{
				"page"
			};
		}

		public bool IsVisible(IPropertyBag properties)
		{
			PatternInstanceElementAttributes attribute = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
			int gridPage = attribute.GetPropertyValue<int>("page");
			return gridPage > 0;
		}
	}
}
