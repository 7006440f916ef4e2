/*
 * Base for the property that picks the attribute identifying an item; it offers only attributes,
 * has no default, and a nested resolver shows it only while the node's DatasourceFrom value is
 * attributes.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// Defines the class for GeneXus properties
	/// </summary>
	public abstract class ItemIdProperty : LanviRa.Utils.Property<KBObjectReference>
	{
		public const string PropertyName = "ItemId";
		
		/// <summary>
		/// Prevents a default instance of the <see cref="ItemIdProperty"/> class from being created.
		/// </summary>
		protected ItemIdProperty(CalendarNodeProxy proxy) : base(PropertyName)
		{
			 Category = "item\\Datasource";
			 DefaultValue = null;
			 ObjectTypes = new[] {ObjClass.Attribute};
				VisibleResolver = new LocalVisibleResolver(proxy);
		}

		class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;
			
			public LocalVisibleResolver(CalendarNodeProxy proxy) {this.proxy = proxy;}
			/// <summary>
			/// Listing DatasourceFrom as the only dependency makes the editor recheck visibility
			/// each time that property changes.
			/// </summary>
			public string[] GetDependencies() { return new[] { DataSourceFromProperty.PropertyName }; }
			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Attributes;
			}
		}
	}
}
