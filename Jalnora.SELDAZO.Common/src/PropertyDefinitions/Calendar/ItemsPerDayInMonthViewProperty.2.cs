/*
 * The static constructor runs once, before first use, and sets the shared static Instance to a new
 * object of this integer property class.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class ItemsPerDayInMonthViewProperty : Property<int>
	{
		static ItemsPerDayInMonthViewProperty()
		{
			Instance = new ItemsPerDayInMonthViewProperty();
		}
  }
}
