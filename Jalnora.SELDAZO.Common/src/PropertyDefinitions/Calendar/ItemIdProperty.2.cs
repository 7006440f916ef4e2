/*
 * Gives a KBObjectReference property a visibility resolver keyed on DatasourceFrom. The stored
 * CalendarNodeProxy reads that value from the property bag, and the property is shown only when it
 * equals Attributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Architecture.Common.Entities;
using Artech.Common.Util;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.UI.Framework.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract partial class ItemIdProperty : Property<KBObjectReference>
	{
		private partial class LocalVisibleResolver : IVisibleResolver
		{
			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				// The proxy is kept for IsVisible, which reads the data source through it on each
				// call.
				this.proxy = proxy;
			}
			public string[] GetDependencies()
			{
				return new string[] { "DatasourceFrom" };
			}
			public bool IsVisible(IPropertyBag properties)
			{
				DataSourceFromValues datasourceFrom = proxy.GetDataSourceFrom(properties);
				// Any value other than Attributes returns false and hides the property.
				return (datasourceFrom == DataSourceFromValues.Attributes);
			}
		}
  }
}
