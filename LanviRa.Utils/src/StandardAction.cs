/*
 * Classifies action names. IsStandard checks membership in All. SecurityActivityType collapses
 * each action, including the LanviRa_-prefixed master-detail variants, onto Insert, Update,
 * Delete, Display or "List". IsStandardSecurityActivity accepts those activity names plus several
 * raw action names. The methods keep no state and can be called in any order.
 */
using System.Linq;

namespace LanviRa.Utils
{
    /// <summary>
    /// Names of the standard actions and how each maps to a security activity. Some names carry a
    /// LanviRa_ prefix so they cannot clash with user-defined action names.
    /// </summary>
    public static class StandardAction
    {
        public const string Insert = "Insert";
        public const string Update = "Update";
        public const string Delete = "Delete";
        public const string MultipleDelete = "MultipleDelete";
        public const string Display = "Display";
        public const string DisplayDA = "LanviRa_Reserved_DisplayDA";
        public const string Export = "Export";
        public const string ExportToCsv = "ExportToCsv";
        public const string ImportFromCsv = "ImportFromCsv";
        public const string Report = "Report";
        public const string Refresh = "Refresh";

        public const string TwoPaneUpdate = "TwoPaneUpdate";
        public const string LanviRaMasterDetailUpdate = "LanviRa_TwoPaneUpdate";

        public const string TwoPaneDelete = "TwoPaneDelete";
        public const string LanviRaMasterDetailDelete = "LanviRa_TwoPaneDelete";

        public const string InlineSave = "LanviRa_InlineSave";
        public const string InlineCancel = "LanviRa_InlineCancel";

        /// <summary>
        /// MultipleDelete, ExportToCsv, ImportFromCsv, the two-pane and inline names are not listed
        /// here, so IsStandard returns false for them.
        /// </summary>
        public static readonly string[] All = new string[]
        {
            Insert,
            Update,
            Delete,
            Display,
            Export,
            Report,
            Refresh,
            StandardAction.DisplayDA
        };

        public static bool IsStandard(string name)
        {
            // The match is exact and case-sensitive, so "insert" is not standard. Null also
            // returns false because no element is null.
            return All.Contains(name);
        }

        public static string SecurityActivityType(string actionName)
        {
            // For example, "LanviRa_TwoPaneDelete" gives "Delete" and "ExportToCsv" gives "List".
            // Refresh, TwoPaneUpdate, ImportFromCsv, unknown names and null fall to default and
            // give an empty string.
            switch (actionName)
            {
                case Insert:
                    return Insert;
                case Update:
                case LanviRaMasterDetailUpdate:
                    return Update;
                case Delete:
                case LanviRaMasterDetailDelete:
                case MultipleDelete:
                    return Delete;
                case Display:
                case DisplayDA:
                    return Display;
                case Export:
                case Report:
                case ExportToCsv:
                    return "List";
                default:
                    return "";
            }
        }

        public static bool IsStandardSecurityActivity(string activity)
        {
            // Names match exactly and case-sensitively. The "List" case lets the output of
            // SecurityActivityType be passed straight back in.
            switch (activity)
            {
                case Insert:
                case Update:
                case Delete:
                case Report:
                case Export:
                case Display:
                case ExportToCsv:
                case StandardAction.DisplayDA:
                case StandardAction.LanviRaMasterDetailUpdate:
                case StandardAction.LanviRaMasterDetailDelete:
                case "List":
                    return true;
                default:
                    return false;
            }
        }
    }
}
