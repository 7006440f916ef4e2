/*
 * Defines the singleton property UserActivityUpdate, labelled Update user activity; the private
 * constructor leaves Instance, created by the static constructor, as the way to obtain one.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class UpdateUserActivityProperty : UserActivityPropertyBase
    {
        public static UpdateUserActivityProperty Instance;
		private UpdateUserActivityProperty() : base("UserActivityUpdate", "Update user activity") { }

        static UpdateUserActivityProperty()
        {
            Instance = new UpdateUserActivityProperty();
        }
    }
}
