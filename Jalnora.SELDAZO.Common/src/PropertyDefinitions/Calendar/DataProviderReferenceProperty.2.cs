/*
 * Declares a calendar property based on DataProviderPropertyBase, with a nested resolver that
 * shows it only when the CalendarNodeProxy reports the data source as Dataprovider.
 */
using System.Windows.Forms.Design;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDescriptorEditors;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract class DataProviderReferenceProperty : DataProviderPropertyBase
	{
		private class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;

			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				this.proxy = proxy;
			}
			
			public string[] GetDependencies()
			{
				// Names DatasourceFrom as the property that this visibility depends on.
				return new [] {"DatasourceFrom"};
			}

			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Dataprovider;
			}
		}
	}
}
