/*
 * Declares an abstract data-provider property that only inherits DataProviderPropertyBase.
 */
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataProviderProperty : DataProviderPropertyBase
	{
	}
}
