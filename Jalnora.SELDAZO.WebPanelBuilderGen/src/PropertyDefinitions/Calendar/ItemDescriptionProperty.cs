/*
 * Binds the common item description property to the calendar node proxy. The private constructor
 * leaves the shared Instance as the only way to get one.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Calendar
{
	internal class ItemDescriptionProperty : Common.PropertyDefinitions.Calendar.ItemDescriptionProperty
	{
		private ItemDescriptionProperty() : base(CalendarNodeProxy.Instance)
		{
		}

		public new static readonly ItemDescriptionProperty Instance = new ItemDescriptionProperty();	
	}
}
