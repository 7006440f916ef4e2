/*
 * Builds the default preview panel object name from the configured panel name format through
 * Strings.ReplaceKeyword, with objectName and gridName joined for "<ObjectName>".
 */
using LanviRa.Utils;

using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			var actionSettings = GlobalSettings.ImportFromCsvStandardAction;
			// A null format is passed when no settings exist.
			return Strings.ReplaceKeyword(actionSettings != null ? actionSettings.GeneratedPreviewPanelObjectNameFormat : null, "<ObjectName>", objectName + gridName);
		}
	}
}
