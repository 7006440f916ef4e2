/*
 * Defines the singleton property UserActivityInsert, labelled Insert user activity; the private
 * constructor leaves Instance, created by the static constructor, as the way to obtain one.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class InsertUserActivityProperty : UserActivityPropertyBase
    {
        public static InsertUserActivityProperty Instance;
		private InsertUserActivityProperty() : base("UserActivityInsert", "Insert user activity") { }

        static InsertUserActivityProperty()
        {
            Instance = new InsertUserActivityProperty();
        }
    }
}
