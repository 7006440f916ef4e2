/*
 * Base for properties that select a data provider object: it uses the datasource category, has no
 * default value, offers only data provider objects, and shows the property only when the node's
 * DatasourceFrom value is data provider.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// Provides a generic definition for a property that references data provider objects.
	/// </summary>
	public abstract class DataProviderReferenceProperty : DataProviderPropertyBase
	{
		protected DataProviderReferenceProperty(CalendarNodeProxy proxy) 
		{
			 Category = "item\\Datasource";
			 
			 DefaultValue = null;
			 VisibleResolver = new LocalVisibleResolver(proxy);
			 ObjectTypes = new[] { ObjClass.DataProvider };
		}

		class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;
			
			public LocalVisibleResolver(CalendarNodeProxy proxy) {this.proxy = proxy;}
			/// <summary>
			/// Listing DatasourceFrom makes visibility re-evaluate whenever that property changes.
			/// </summary>
			public string[] GetDependencies() { return new[] { DataSourceFromProperty.PropertyName }; }
			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Dataprovider;
			}
		}
	}
}
