/*
 * Before first use, the static constructor creates one object of this boolean property class and
 * stores it in the shared Instance.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.UI.Framework.WWPanels;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Calendar
{
	public partial class ShowViewSelectionProperty : Property<bool>
	{
		static ShowViewSelectionProperty()
		{
			Instance = new ShowViewSelectionProperty();
		}
   }
}
