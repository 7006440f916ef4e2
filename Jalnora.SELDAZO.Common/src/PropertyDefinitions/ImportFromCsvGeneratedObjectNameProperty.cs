/*
 * Abstract string naming the object generated by Import from CSV, visible while the import is
 * enabled. GetDefaultValue builds the name from the standard action's GeneratedObjectNameFormat.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	using static GlobalSettings;
	using Strings = LanviRa.Utils.Strings;
	public abstract class ImportFromCsvGeneratedObjectNameProperty : LanviRa.Utils.Property<string>
	{
		protected ImportFromCsvGeneratedObjectNameProperty() : base("ImportFromCsvGeneratedObjectName", "Import from CSV generated object name")
		{
			Category = "item\\Import from CSV";
			Description = "Sets the name of the generated object";
			VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
		}
		public static string GetDefaultValue(KBModel model, string objectName, string gridName)
		{
			// The format is null when the model has no standard action, and the text given for
			// "<ObjectName>" is the object name plus the grid name, so "Customer" and "Grid" give
			// "CustomerGrid".
			return Strings.ReplaceKeyword(GetImportFromCsvStandardAction(model)?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
		}
		protected abstract ImportFromCsvProperty ImportFromCsvProperty { get; }
	}
}
