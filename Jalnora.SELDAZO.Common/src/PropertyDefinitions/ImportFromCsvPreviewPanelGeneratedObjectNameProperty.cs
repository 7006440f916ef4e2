/*
 * Abstract string naming the preview panel object generated by Import from CSV, visible while the
 * import is enabled. GetDefaultValue builds the name from GeneratedPreviewPanelObjectNameFormat.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using static GlobalSettings;
	public abstract class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : LanviRa.Utils.Property<string>
	{
		protected ImportFromCsvPreviewPanelGeneratedObjectNameProperty() : base("ImportFromCsvPreviewPanelGeneratedObjectName", "Import from CSV preview panel generated object name")
		{
			Category = "item\\Import from CSV";
			Description = "Sets the name of the generated object";
			VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
		}
		public static string GetDefaultValue(KBModel model, string objectName, string gridName)
		{
			// The format is null without a standard action, and the text given for "<ObjectName>"
			// is the object name plus the grid name, so "Customer" and "Grid" give "CustomerGrid".
			return Strings.ReplaceKeyword(GetImportFromCsvStandardAction(model)?.GeneratedPreviewPanelObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
		protected abstract ImportFromCsvProperty ImportFromCsvProperty { get; }
	}
}
