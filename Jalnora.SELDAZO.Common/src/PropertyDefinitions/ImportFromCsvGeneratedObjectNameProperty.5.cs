/*
 * Builds the default name of a generated object by filling the standard CSV import action's name
 * format with the object and grid names.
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
	public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
	{		
		public static string GetDefaultValue(KBModel model, string objectName, string gridName)
		{
			var action = GlobalSettings.GetImportFromCsvStandardAction(model);
			// The two names are joined with no separator, so "Customer" and "Grid" give
			// "CustomerGrid" in place of <ObjectName>.
			return LanviRa.Utils.Strings.ReplaceKeyword(action?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
