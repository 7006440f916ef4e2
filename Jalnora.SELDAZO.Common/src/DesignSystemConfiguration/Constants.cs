/*
 * Extends the inherited LanviRa.Utils.Constants with an identifier string and a template directory
 * name.
 */
namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
    public class Constants : LanviRa.Utils.Constants
    {
        public const string UniversalSearchIdentifier = "UniversalSearch";

        public const string DscTemplatesDirectory = "DesignSystemConfigurationWizard";
    }
}
