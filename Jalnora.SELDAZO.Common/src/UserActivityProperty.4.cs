/*
 * A string property exposed through one shared static Instance.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
    public class UserActivityProperty : Property<string>
    {
        public static UserActivityProperty Instance { get; } = new UserActivityProperty();
    }
}
