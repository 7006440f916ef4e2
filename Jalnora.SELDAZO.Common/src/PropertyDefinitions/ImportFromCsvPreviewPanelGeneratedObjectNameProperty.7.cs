/*
 * Builds the default preview panel object name from the global preview panel name format. The
 * object name joined to the grid name, such as "CustomerGrid1", replaces "<ObjectName>".
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			return Strings.ReplaceKeyword(GlobalSettings.ImportFromCsvStandardAction?.GeneratedPreviewPanelObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
