using Artech.Common.Properties;
using Artech.Common.Properties.Types;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    /// <summary>
    /// Parameters passed to the new-item component.
    /// </summary>
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
    }
}
