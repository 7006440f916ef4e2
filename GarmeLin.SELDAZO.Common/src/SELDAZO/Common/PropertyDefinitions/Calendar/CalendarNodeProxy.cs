/*
 * Binds the inherited Jalnora calendar property definitions to CalendarNodeProxy.Instance, and
 * gives each subclass one shared static Instance. The item properties pass the proxy to their base
 * constructor, while the calendar-level description and data source properties use their base's
 * parameterless constructor.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public class DataProviderReferenceProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataProviderReferenceProperty
	{
		/// <summary>
		/// Handing CalendarNodeProxy.Instance to the base constructor makes the inherited property
		/// logic work against this namespace's calendar node proxy. The four item properties below
		/// repeat this pattern.
		/// </summary>
		public DataProviderReferenceProperty() : base(CalendarNodeProxy.Instance) { }
		/// <summary>
		/// Created when the type initializes, so CalendarNodeProxy.Instance is read at that point,
		/// and the same single object is returned to every caller afterwards.
		/// </summary>
		static public DataProviderReferenceProperty Instance { get; } = new DataProviderReferenceProperty();
	}

	public class ItemDateFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateFromProperty
	{
		public ItemDateFromProperty() : base(CalendarNodeProxy.Instance) { }
		static public ItemDateFromProperty Instance { get; } = new ItemDateFromProperty();
	}

	public class ItemDateToProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateToProperty
	{
		public ItemDateToProperty() : base(CalendarNodeProxy.Instance) { }
		static public ItemDateToProperty Instance { get; } = new ItemDateToProperty();
	}

	public class ItemDescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDescriptionProperty
	{
		public ItemDescriptionProperty() : base(CalendarNodeProxy.Instance) { }
		static public ItemDescriptionProperty Instance { get; } = new ItemDescriptionProperty();
	}

	public class ItemIdProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.ItemIdProperty
	{
		public ItemIdProperty() : base(CalendarNodeProxy.Instance) { }
		static public ItemIdProperty Instance { get; } = new ItemIdProperty();
	}

	// The calendar's id, description and data source as CommonCalendarNode and 009's editor helper
	// read them from a calendar element, with one shared instance each like the item properties above.
	public class CalendarIdProperty : LanviRa.Utils.Property<string>
	{
		/// <summary>
		/// Public constant name under which the calendar id property is created, so other code can
		/// match the name without needing an instance.
		/// </summary>
		public const string PropertyName = "Id";
		public CalendarIdProperty() : base(PropertyName) { }
		static public CalendarIdProperty Instance { get; } = new CalendarIdProperty();
	}

	/// <summary>
	/// Unlike the item properties above, this class and DataSourceFromProperty pass no proxy and
	/// rely entirely on their base class setup.
	/// </summary>
	public class DescriptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DescriptionProperty
	{
		static public DescriptionProperty Instance { get; } = new DescriptionProperty();
	}

	public class DataSourceFromProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar.DataSourceFromProperty
	{
		static public DataSourceFromProperty Instance { get; } = new DataSourceFromProperty();
	}
}
