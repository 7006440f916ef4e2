/*
 * Adds a search identifier and the wizard template folder name to the inherited shared constants.
 */
namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class Constants : LanviRa.Utils.Constants
    {
        public const string UniversalSearchIdentifier = "UniversalSearch";

        public const string DscTemplatesDirectory = "DesignSystemConfigurationWizard";
    }
}
