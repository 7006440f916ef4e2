/*
 * Extends the inherited constant set with a universal search identifier and the subdirectory name
 * used to locate design system files.
 */
using LanviRa.Utils;
using LanviRa.Utils.ImportExport;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class Constants : LanviRa.Utils.Constants
	{
		public const string UniversalSearchIdentifier = "UniversalSearch";
		public const string DscTemplatesDirectory = "DesignSystemConfigurationWizard";
	}
}
