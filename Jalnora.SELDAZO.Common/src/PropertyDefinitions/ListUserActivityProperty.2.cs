/*
 * Defines the singleton property UserActivityList, labelled List user activity; the private
 * constructor leaves Instance, created by the static constructor, as the way to obtain one.
 */
using System.Collections.Generic;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class ListUserActivityProperty : UserActivityPropertyBase 
    {
        public static ListUserActivityProperty Instance;
		private ListUserActivityProperty() : base("UserActivityList", "List user activity") { }

        static ListUserActivityProperty()
        {
            Instance = new ListUserActivityProperty();
        }
    }
}
