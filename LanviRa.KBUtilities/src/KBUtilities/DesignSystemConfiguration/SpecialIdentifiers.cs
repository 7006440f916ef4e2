/*
 * Publishes two string identifiers as constants; callers compile their values in directly.
 */
namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
    public static class SpecialIdentifiers
    {
        public const string UIConfigurationComponent = "UIConfiguration";
        public const string ToggleDark = "ToggleDark";
    }
}
