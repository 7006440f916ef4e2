/*
 * Builds the default preview object name from the global preview name format. The object name
 * joined to the grid name, such as "CustomerGrid1", replaces "<ObjectName>".
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			return Strings.ReplaceKeyword(GlobalSettings.ImportFromCsvStandardAction?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
