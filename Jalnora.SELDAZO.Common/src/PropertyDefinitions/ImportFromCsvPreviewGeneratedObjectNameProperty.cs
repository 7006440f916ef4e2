/*
 * Abstract string naming the preview object generated by Import from CSV, visible while the import
 * is enabled. GetDefaultValue builds the name from GeneratedPreviewObjectNameFormat.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using static GlobalSettings;
	public abstract class ImportFromCsvPreviewGeneratedObjectNameProperty : LanviRa.Utils.Property<string>
	{
		protected ImportFromCsvPreviewGeneratedObjectNameProperty() : base("ImportFromCsvPreviewGeneratedObjectName", "Import from CSV preview generated object name")
		{
			Category = "item\\Import from CSV";
			Description = "Sets the name of the generated object";
			VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
		}
		public static string GetDefaultValue(KBModel model, string objectName, string gridName)
		{
			// The format is null without a standard action, and the text given for "<ObjectName>"
			// is the object name plus the grid name, so "Customer" and "Grid" give "CustomerGrid".
			return Strings.ReplaceKeyword(GetImportFromCsvStandardAction(model)?.GeneratedPreviewObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
		protected abstract ImportFromCsvProperty ImportFromCsvProperty { get; }
	}
}
