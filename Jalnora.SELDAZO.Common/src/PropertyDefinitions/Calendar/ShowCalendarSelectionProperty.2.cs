/*
 * Sets the shared static Instance to a new object of this boolean property class, once, in the
 * static constructor before first use.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class ShowCalendarSelectionProperty : Property<bool>
	{
		static ShowCalendarSelectionProperty()
		{
			Instance = new ShowCalendarSelectionProperty();
		}
   }
}
