/*
 * Declares an abstract ObjectParametersType property whose static constructor sets its property
 * name to Parameters.
 */
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataproviderParametersProperty : LanviRa.Utils.Property<ObjectParametersType>
    {
		static DatasourceDataproviderParametersProperty()
		{
			PropertyName = "Parameters";
		}
	}
}
