/*
 * Declares an abstract data-provider property with a nested visibility resolver. The resolver
 * shows the property only while the data-source-from setting equals Dataprovider, reads that
 * setting through a CalendarNodeProxy, and names it as its one dependency.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public abstract class DataProviderReferenceProperty : DataProviderPropertyBase
	{
		private  class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;

			public LocalVisibleResolver(CalendarNodeProxy proxy)
			{
				this.proxy = proxy;
			}

			public string[] GetDependencies()
			{
				return new string[] { DataSourceFromProperty.Instance.Name };
			}

			public bool IsVisible(IPropertyBag properties)
			{
				// Any other data-source value hides the property.
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Dataprovider;
			}
		}
	}
}
