/*
 * String-valued base shared by the four user-activity properties; it adds no members.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class UserActivityPropertyBase : Property<string>
    {}
}
