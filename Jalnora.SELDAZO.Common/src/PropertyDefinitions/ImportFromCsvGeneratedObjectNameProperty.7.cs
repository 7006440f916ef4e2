/*
 * Builds a generated object's default name from the global name format. The object name joined to
 * the grid name replaces "<ObjectName>", so "Customer" and "Grid1" give "CustomerGrid1".
 */
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string>
	{
		public static string GetDefaultValue(string objectName, string gridName)
		{
			return Strings.ReplaceKeyword(GlobalSettings.ImportFromCsvStandardAction?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
