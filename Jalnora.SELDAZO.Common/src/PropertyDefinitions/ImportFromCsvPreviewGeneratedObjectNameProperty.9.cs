/*
 * Builds the default preview object name from the configured global preview format.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : Property<string> 
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDefaultValue(string objectName, string gridName)
			{
			// With objectName "Customer" and gridName "Grid1", "<ObjectName>" becomes
			// "CustomerGrid1".
			return Strings.ReplaceKeyword(Entities.GlobalSettings.ImportFromCsvStandardAction?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
			}
	}
}
