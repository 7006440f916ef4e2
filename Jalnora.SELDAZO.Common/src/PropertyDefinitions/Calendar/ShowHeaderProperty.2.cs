/*
 * The static constructor runs once before first use and stores a new object of this boolean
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
	public partial class ShowHeaderProperty : Property<bool>
	{
		static ShowHeaderProperty()
		{
			Instance = new ShowHeaderProperty();
		}
  }
}
