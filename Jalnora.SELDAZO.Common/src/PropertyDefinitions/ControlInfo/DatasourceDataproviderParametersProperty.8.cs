/*
 * Abstract property whose static constructor sets PropertyName to Parameters; its value type is
 * ObjectParametersType.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
	{
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}		
	}
}
