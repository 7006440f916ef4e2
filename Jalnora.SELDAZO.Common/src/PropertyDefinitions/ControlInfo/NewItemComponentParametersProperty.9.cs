/*
 * Abstract property whose value is an ObjectParametersType; it declares no members beyond those of
 * Property<ObjectParametersType>.
 */
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using Resources = Artech.Genexus.Common.CustomTypes.Resources;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
    }
}
