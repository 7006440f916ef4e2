/*
 * Builds a default preview panel object name from the global CSV import action's panel name
 * format, replacing its "<ObjectName>" keyword with the object and grid names.
 */
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<string>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDefaultValue(string objectName, string gridName)
		{
			object importFromCsvStandardAction = GlobalSettings.ImportFromCsvStandardAction;
			string format;
			if (importFromCsvStandardAction == null)
			{
				format = null;
			}
			else
			{
				format = ((IImportAction)importFromCsvStandardAction).GeneratedPreviewPanelObjectNameFormat;
			}
			// The names are joined with no separator, so "Cust" and "Grid" give "CustGrid".
			return Strings.ReplaceKeyword(format, "<ObjectName>", objectName + gridName);
		}
	}
}
