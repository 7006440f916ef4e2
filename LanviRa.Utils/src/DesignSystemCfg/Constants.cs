/*
 * Adds design-system wizard names to the inherited shared constants: a universal search identifier
 * and the templates directory.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
  public class Constants : LanviRa.Utils.Constants
  {
      public const string UniversalSearchIdentifier = "UniversalSearch";
      public const string DscTemplatesDirectory = "DesignSystemConfigurationWizard";
  }
}
