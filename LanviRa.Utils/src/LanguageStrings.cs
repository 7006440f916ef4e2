/*
 * Three language-resource keys, each starting with K2BT_, whose values equal their member names.
 */
namespace LanviRa.Utils
{
    public static class LanguageStrings
    {
        public const string K2BT_From = "K2BT_From";
        public const string K2BT_To = "K2BT_To";
        public const string K2BT_ExpandRowDetail = "K2BT_ExpandRowDetail";
    }
}
