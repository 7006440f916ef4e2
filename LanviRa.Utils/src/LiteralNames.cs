/*
 * Two literal keys whose values, K2BT_InlineSave and K2BT_InlineCancel, differ from their member
 * names.
 */
namespace LanviRa.Utils
{
    public static class LiteralNames
    {
        public const string InlineEditSaveLiteral = "K2BT_InlineSave";
        public const string InlineEditCancelLiteral = "K2BT_InlineCancel";
    }
}
