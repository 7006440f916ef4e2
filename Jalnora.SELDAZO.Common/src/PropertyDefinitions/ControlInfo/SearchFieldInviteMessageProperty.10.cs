/*
 * Abstract string property with no members beyond those of Property<string>.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SearchFieldInviteMessageProperty : Property<string>
    {
    }
}
