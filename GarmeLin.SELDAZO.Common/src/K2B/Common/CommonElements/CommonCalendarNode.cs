/*
 * Holds a calendar node's settings: its id, description, data source, data provider and the item
 * id, description and date references. Subclasses fill them from a pattern instance element by
 * calling OnLoadedFromPatternInstanceElement, and they supply the calendar view.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.Calendar;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;
using CalendarIdProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.CalendarIdProperty;
using DescriptionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.DescriptionProperty;
using DataSourceFromProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.DataSourceFromProperty;
using DataProviderReferenceProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.DataProviderReferenceProperty;
using ItemIdProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemIdProperty;
using ItemDescriptionProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDescriptionProperty;
using ItemDateFromProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateFromProperty;
using ItemDateToProperty = GarmeLin.SELDAZO.Common.PropertyDefinitions.Calendar.ItemDateToProperty;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
  public abstract class CommonCalendarNode : ICalendarNode
	{
		/// <summary>
		/// Each property keeps its type's default value until OnLoadedFromPatternInstanceElement
		/// runs, because the private setters leave that method as the only writer.
		/// </summary>
		public string Id { get; private set; }
		public string Description { get; private set; }
		public DataSourceFromValues DataSourceFrom { get; private set; }
		public KBObjectReference DataProvider { get; private set; }
		public KBObjectReference ItemId { get; private set; }
		public KBObjectReference ItemDescription { get; private set; }
		public KBObjectReference ItemDateFrom { get; private set; }
		public KBObjectReference ItemDateTo { get; private set; }

		/// <summary>
		/// Reads each setting through the singleton property definition's GetValue on the element's
		/// attribute collection. The aliases above bind these names to the Calendar definitions in
		/// this project rather than the Jalnora ones with the same names. Calling it again
		/// overwrites every property.
		/// </summary>
		protected void OnLoadedFromPatternInstanceElement(PatternInstanceElement element)
		{
			this.Id = CalendarIdProperty.Instance.GetValue(element.Attributes);
			this.Description = DescriptionProperty.Instance.GetValue(element.Attributes);
			// The data provider and item references below are read whatever DataSourceFrom holds.
			this.DataSourceFrom = DataSourceFromProperty.Instance.GetValue(element.Attributes);
			this.DataProvider = DataProviderReferenceProperty.Instance.GetValue(element.Attributes);
			this.ItemId = ItemIdProperty.Instance.GetValue(element.Attributes);
			this.ItemDescription = ItemDescriptionProperty.Instance.GetValue(element.Attributes);
			this.ItemDateFrom = ItemDateFromProperty.Instance.GetValue(element.Attributes);
			this.ItemDateTo = ItemDateToProperty.Instance.GetValue(element.Attributes);
		}
		
		/// <summary>
		/// Subclasses return the view node for this calendar.
		/// </summary>
		public abstract ICalendarViewNode GetCalendarView();
	}
}
