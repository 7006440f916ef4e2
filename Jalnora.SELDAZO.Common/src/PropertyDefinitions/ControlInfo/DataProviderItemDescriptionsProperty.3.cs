/*
 * Abstract string property; the static constructor names it DataProviderItemDescriptions before
 * first use.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DataProviderItemDescriptionsProperty : Property<string>
	{
		static DataProviderItemDescriptionsProperty()
		{
			PropertyName = "DataProviderItemDescriptions";
		}
	}
}
