/*
 * Holds the file names of two flag files whose names refer to viewing hidden properties and
 * enabling read-only ones.
 */
namespace LanviRa.Utils.PropertiesDefinition
{
    public class FlagFileNames
    {
        public const string ViewHiddenProperties = "K2BT_ViewHiddenProperties.flag";
        public const string EnableReadOnlyProperties = "K2BT_EnableReadOnlyProperties.flag";
    }
}
