/*
 * Abstract string property for a search field invite message, with no members.
 */
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework.Design.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class SearchFieldInviteMessageProperty : Property<string>
    {
    }
}
