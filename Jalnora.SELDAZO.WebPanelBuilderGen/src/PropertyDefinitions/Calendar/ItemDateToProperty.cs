/*
 * Binds the common item date-to property to the calendar node proxy and publishes one shared
 * Instance, which hides the base class's Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class ItemDateToProperty : Common.PropertyDefinitions.Calendar.ItemDateToProperty
	{
		private ItemDateToProperty() : base(CalendarNodeProxy.Instance)
		{
		}

		public new static readonly ItemDateToProperty Instance = new ItemDateToProperty();	
	}
}
