/*
 * Holds the edit-mode choices as strings, grouped under EditModeValue.
 */
namespace LanviRa.Utils
{
    public static class PatternPropertyConstants
    {
        public static class EditModeValue
        {
            public const string Standard = "Standard";
            public const string PopUp = "PopUp";
            /// <summary>
            /// This value contains a space that its member name lacks.
            /// </summary>
            public const string MasterDetail = "Master Detail";
            public const string Inline = "Inline";
        }
    }
}
