// Its caller (WebFormNode.AppendStartObjectSecurityCode) writes, inside the "not authorized" branch of the page's security block, the activity-log entry of the refused access and then the forbidden-access call it is given.
using System.Text;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    internal static class ObjectActivityLog
    {
        // Logs the refused access to the form's object (missing permission: the form's activity)
        // through the activity-log helper, which writes nothing unless logging is enabled; then
        // appends beforeStartCode when there is one.
        public static void GenerateObjectActivityLog(string activityLogClass, ActivityLogValue activityLogValue, ActivityLogDefaultItems activityLogDefaultItems, ActivityLogItemsCollection activityLogItems, WebFormNode form, string beforeStartCode, StringBuilder sb)
        {
            ActivityLog.LogUnauthorizedObjectAccess(activityLogClass, activityLogValue, activityLogDefaultItems, activityLogItems, form.KBObject, form.ActivityName, sb);
            if (!string.IsNullOrEmpty(beforeStartCode))
            {
                sb.AppendLine(beforeStartCode);
            }
        }
    }
}
