/*
 * Builds the default generated object name by passing the configured name format to
 * Strings.ReplaceKeyword, with objectName and gridName joined as the value for "<ObjectName>".
 */
using LanviRa.Utils;

using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			var actionSettings = GlobalSettings.ImportFromCsvStandardAction;
			// When no settings exist, the format passed on is null.
			return Strings.ReplaceKeyword(actionSettings != null ? actionSettings.GeneratedObjectNameFormat : null, "<ObjectName>", objectName + gridName);
		}
	}
}
