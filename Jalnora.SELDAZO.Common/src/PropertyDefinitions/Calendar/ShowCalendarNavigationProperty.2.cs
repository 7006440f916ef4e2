/*
 * When the type is first used, the static constructor assigns a new object of this boolean
 * property class to the shared static Instance.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class ShowCalendarNavigationProperty : Property<bool>
	{
		static ShowCalendarNavigationProperty()
		{
			Instance = new ShowCalendarNavigationProperty();
		}
  }
}
