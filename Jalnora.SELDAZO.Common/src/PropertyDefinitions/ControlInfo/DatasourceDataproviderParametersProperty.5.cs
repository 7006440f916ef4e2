/*
 * Defines an abstract property whose value is an ObjectParametersType, registered under the name
 * "Parameters".
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Common.Resources;
using Artech.Common.Properties.Property_Types;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Properties.Serializers;
using GarmeLin;
using GarmeLin.WorkWithDevices;
using Artech.Common.ValueObjects;
using Artech.Common;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class DatasourceDataproviderParametersProperty : Property<ObjectParametersType>
    {
        /// <summary>
        /// Runs once, before the type is first used, so PropertyName is set before any read or
        /// write of the parameters.
        /// </summary>
        static DatasourceDataproviderParametersProperty()
        {
            PropertyName = "Parameters";
        }
    }
}
