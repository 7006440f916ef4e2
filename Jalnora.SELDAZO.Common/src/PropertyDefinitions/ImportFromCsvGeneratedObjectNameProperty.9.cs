/*
 * Builds the default generated object name from the configured global format.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvGeneratedObjectNameProperty : Property<string> 
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDefaultValue(string objectName, string gridName)
			{
			// With objectName "Customer" and gridName "Grid1", "<ObjectName>" becomes
			// "CustomerGrid1".
			return Strings.ReplaceKeyword(Entities.GlobalSettings.ImportFromCsvStandardAction?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
			}
	}
}
