/*
 * Builds the default preview object name by passing the configured preview name format to
 * Strings.ReplaceKeyword, with objectName and gridName joined for "<ObjectName>".
 */
using LanviRa.Utils;

using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			var actionSettings = GlobalSettings.ImportFromCsvStandardAction;
			// With "Orders" and "Grid", the value is "OrdersGrid".
			return Strings.ReplaceKeyword(actionSettings != null ? actionSettings.GeneratedPreviewObjectNameFormat : null, "<ObjectName>", objectName + gridName);
		}
	}
}
