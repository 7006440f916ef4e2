/*
 * Builds the default name of the generated preview object from the standard CSV import action's
 * preview name format.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices.Entities;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string>
	{		
		public static string GetDefaultValue(KBModel model, string objectName, string gridName)
		{
			var action = GlobalSettings.GetImportFromCsvStandardAction(model);
			// Same substitution as the main generated name but with the preview format: "Invoice"
			// plus "Lines" becomes "InvoiceLines" wherever <ObjectName> appears.
			return LanviRa.Utils.Strings.ReplaceKeyword(action?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
