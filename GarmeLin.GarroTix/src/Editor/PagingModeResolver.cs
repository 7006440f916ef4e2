/*
 * Defaults paging mode to OnePageAtATime and always returns true. The property shows only while
 * the owner element's page setting is above zero, which is also its declared dependency.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class PagingModeResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "OnePageAtATime";
			return value != null;
		}
		public string[] GetDependencies()
		{
			return new string[] { "page" };
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).GetPropertyValue<int>("page") > 0;
		}
	}
}
