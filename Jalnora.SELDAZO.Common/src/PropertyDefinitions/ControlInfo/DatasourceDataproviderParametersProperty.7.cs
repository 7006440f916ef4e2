/*
 * Abstract property holding object parameters for a data source's data provider; its static
 * constructor sets its name to "Parameters".
 */
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Resolvers;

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
