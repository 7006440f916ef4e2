/*
 * Builds the default preview-panel object name from the configured global preview-panel format.
 */
using Jalnora.Common.Properties;
using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Property<string> 
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetDefaultValue(string objectName, string gridName) 
		{

			// With objectName "Customer" and gridName "Grid1", "<ObjectName>" becomes
			// "CustomerGrid1".
			return Strings.ReplaceKeyword(Entities.GlobalSettings.ImportFromCsvStandardAction?.GeneratedPreviewPanelObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
	}
}
