/*
 * Abstract Boolean property with no members beyond those of Property<bool>.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SortDescriptionsProperty : Property<bool>
    {
    }
}
