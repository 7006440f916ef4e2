/*
 * Defines the singleton property UserActivityDelete, labelled Delete user activity; the private
 * constructor leaves Instance, created by the static constructor, as the way to obtain one.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class DeleteUserActivityProperty : UserActivityPropertyBase
    {
        public static DeleteUserActivityProperty Instance;
		private DeleteUserActivityProperty() : base("UserActivityDelete", "Delete user activity") { }

        static DeleteUserActivityProperty()
        {
            Instance = new DeleteUserActivityProperty();
        }
    }
}
