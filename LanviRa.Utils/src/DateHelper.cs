// 004's theme version list shows a version's timestamp through DateHelper.ToLocalString. A timestamp is kept in UTC and
// shown in local time.
using System;

namespace LanviRa.Utils
{
    public static class DateHelper
    {
        public static string ToLocalString(DateTime date) => date.ToLocalTime().ToString();
    }
}
