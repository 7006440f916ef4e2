/*
 * Shows the start-collapsed option only when a non-empty title exists and "collapsible" is true,
 * and declares both properties as dependencies.
 */
using Artech.Common.Properties;
using System;

namespace GarmeLin.GarroTix.Editor
{
	class QueryComponentStartCollapsedResolver : IVisibleResolver
	{
		public string[] GetDependencies()
		{
			return new string[] { "collapsible", "title" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return !String.IsNullOrEmpty(properties.GetPropertyValue<string>("title"))
				&& properties.GetPropertyValue<bool>("collapsible");
		}
	}
}
