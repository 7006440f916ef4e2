/*
 * Abstract property holding object parameters for a new-item component; it declares no members.
 */
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class NewItemComponentParametersProperty : Property<ObjectParametersType>
    {
    }
}
