/*
 * The static constructor runs once before first use and stores a new object of this integer
 * property in Instance.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class StartHourProperty : Property<int>
	{
		static StartHourProperty()
		{
			Instance = new StartHourProperty();
		}
   }
}
