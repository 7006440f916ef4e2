/*
 * Defaults paging mode to OnePageAtATime and shows the property only while the owner element's
 * rowsPerPage is above zero.
 */
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	class LayoutContentPagingModeResolver : IDefaultResolver, IVisibleResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			value = "OnePageAtATime";
			// value is a non-null literal, so this always returns true.
			return value != null;
		}
		public string[] GetDependencies()
		{
			return new string[] { "page" };
		}
		public bool IsVisible(IPropertyBag properties)
		{
			return (((properties as PropertyManager).Owner as PatternInstanceElementAttributes).GetPropertyValue<int>("rowsPerPage") > 0);
		}
	}
}
