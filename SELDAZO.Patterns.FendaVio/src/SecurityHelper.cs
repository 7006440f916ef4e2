/*
 * Generates GeneXus source lines that build one K2BActivityList item and add it to &ActivityList;
 * the two constants are ready-made values for the standard activity type.
 */
using System.Collections.Generic;
using System.Text;
using LanviRa;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;

namespace SELDAZO.Patterns.FendaVio
{
    public static class SecurityHelper
    {

        public const string ListActivity = "K2BStandardActivityType.List";
        public const string DisplayActivity = "K2BStandardActivityType.Display";
        /// <summary>
        /// Entity and transaction names are always written; the other three lines appear only for
        /// non-empty values. For example, AddActivityItem("Customer", "Customer", ListActivity,
        /// null, null) yields five lines, ending with &amp;ActivityList.Add(&amp;ActivityItem).
        /// </summary>
        public static string AddActivityItem(string entityName, string transactionName, string standardActivityType, string userActivityType, string pgmName)
        {
            StringBuilder sbActivity = new StringBuilder();
            sbActivity.AppendLine("&ActivityItem = new K2BActivityList.K2BActivityListItem()");
            sbActivity.AppendLine(string.Format("&ActivityItem.Activity.EntityName = !\"{0}\"", entityName));
            sbActivity.AppendLine(string.Format("&ActivityItem.Activity.TransactionName = !\"{0}\"", transactionName));
            if (!string.IsNullOrEmpty(standardActivityType))
                sbActivity.AppendLine(string.Format("&ActivityItem.Activity.StandardActivityType ={0}", standardActivityType));
            if (!string.IsNullOrEmpty(userActivityType))
                sbActivity.AppendLine(string.Format("&ActivityItem.Activity.UserActivityType =!\"{0}\"", userActivityType));
            if (!string.IsNullOrEmpty(pgmName))
                sbActivity.AppendLine(string.Format("&ActivityItem.Activity.PgmName = !\"{0}\"", pgmName));
            sbActivity.AppendLine("&ActivityList.Add(&ActivityItem)");
            return sbActivity.ToString();
        }

    }
}
