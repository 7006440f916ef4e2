/*
 * Binds the common calendar data-provider reference property to the calendar node proxy, and
 * exposes one shared Instance that hides the base class's Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class DataProviderReferenceProperty : Common.PropertyDefinitions.Calendar.DataProviderReferenceProperty
	{
		private DataProviderReferenceProperty() : base(CalendarNodeProxy.Instance)
		{
		}

		public new static readonly DataProviderReferenceProperty Instance = new DataProviderReferenceProperty();		
	}
}
