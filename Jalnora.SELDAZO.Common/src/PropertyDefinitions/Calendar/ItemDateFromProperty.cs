/*
 * Base for the property that picks the attribute for an item's start date. It accepts only
 * attributes, has no default, and is shown only when DatasourceFrom is attributes.
 * IsValidSelectedAttribute checks the chosen attribute separately.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	/// <summary>
	/// Defines the class for GeneXus properties
	/// </summary>
	public abstract class ItemDateFromProperty : LanviRa.Utils.Property<KBObjectReference>
	{
		public const string PropertyName = "ItemDateFrom";
		
		/// <summary>
		/// Prevents a default instance of the <see cref="ItemDateFromProperty"/> class from being created.
		/// </summary>
		protected ItemDateFromProperty(CalendarNodeProxy proxy) : base(PropertyName)
		{
			 Category = "item\\Datasource";
			 DefaultValue = null;
			 ObjectTypes = new[] {ObjClass.Attribute};
				VisibleResolver = new LocalVisibleResolver(proxy);
		}
		
		/// <summary>
		/// Resolves the selected reference in the bag's model; an unset or unresolvable reference,
		/// or an object that is not an ITypedObject, reaches the helper as null, and the result is
		/// true only when the helper accepts it as a time-based type.
		/// </summary>
		public static bool IsValidSelectedAttribute(IPropertyBag properties)
		{
			KBModel model = ResolverHelper.GetModel(properties);
			var selectedRef = properties.GetPropertyValue<KBObjectReference>(PropertyName);
			return Helpers.Helpers.IsTimeBasedTypedObject(selectedRef?.GetKBObject(model) as ITypedObject);
		}

		class LocalVisibleResolver : IVisibleResolver
		{
			private readonly CalendarNodeProxy proxy;
			
			public LocalVisibleResolver(CalendarNodeProxy proxy) {this.proxy = proxy;}
			/// <summary>
			/// Visibility is recomputed whenever DatasourceFrom changes.
			/// </summary>
			public string[] GetDependencies() { return new[] { DataSourceFromProperty.PropertyName }; }
			public bool IsVisible(IPropertyBag properties)
			{
				return proxy.GetDataSourceFrom(properties) == DataSourceFromValues.Attributes;
			}
		}
	}
}
