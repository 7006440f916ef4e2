/*
 * When the type is first used, its static constructor assigns a new object of this boolean
 * property class to the shared Instance.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class ShowPeriodNavigationProperty : Property<bool>
	{
		static ShowPeriodNavigationProperty()
		{
			Instance = new ShowPeriodNavigationProperty();
		}
   }
}
