/*
 * Binds the common item id property to the calendar node proxy through an implicitly private
 * constructor, and exposes one shared Instance.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class ItemIdProperty : Common.PropertyDefinitions.Calendar.ItemIdProperty
	{
		ItemIdProperty() : base(CalendarNodeProxy.Instance)
		{
		}

		public new static readonly ItemIdProperty Instance = new ItemIdProperty();

    }
}
