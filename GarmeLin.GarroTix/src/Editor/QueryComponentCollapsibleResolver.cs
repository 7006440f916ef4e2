/*
 * Shows the collapsible option only when the "title" property is neither null nor empty.
 */
using Artech.Common.Properties;
using System;

namespace GarmeLin.GarroTix.Editor
{
	class QueryComponentCollapsibleResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "title" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return !String.IsNullOrEmpty(properties.GetPropertyValue<string>("title"));
		}
	}
}
