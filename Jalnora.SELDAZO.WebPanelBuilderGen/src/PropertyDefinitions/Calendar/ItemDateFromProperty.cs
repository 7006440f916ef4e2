/*
 * Binds the common item date-from property to the calendar node proxy and publishes one shared
 * Instance, which hides the base class's Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class ItemDateFromProperty : Common.PropertyDefinitions.Calendar.ItemDateFromProperty
	{
		private ItemDateFromProperty() : base(CalendarNodeProxy.Instance)
		{
		}

		public new static readonly ItemDateFromProperty Instance = new ItemDateFromProperty();	
	}
}
