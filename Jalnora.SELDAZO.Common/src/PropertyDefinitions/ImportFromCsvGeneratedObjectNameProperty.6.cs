/*
 * Builds a default generated object name from the global CSV import action's name format,
 * replacing its "<ObjectName>" keyword with the object and grid names.
 */
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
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
				format = ((IActionBase)importFromCsvStandardAction).GeneratedObjectNameFormat;
			}
			// The names are joined with no separator, so "Cust" and "Grid" give "CustGrid".
			return Strings.ReplaceKeyword(format, "<ObjectName>", objectName + gridName);
		}
	}
}
