/*
 * Abstract reference to a procedure that customizes Import from CSV objects, restricted to
 * procedures and visible while the import is enabled.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
	public abstract class ImportFromCsvLayoutObjectProperty : LanviRa.Utils.PropertiesDefinition.KBObjectReferenceProperty
	{
		protected ImportFromCsvLayoutObjectProperty() : base("ImportFromCsvLayoutObject", "Import from CSV layout procedure")
		{
			Category = "item\\Import from CSV";
			ObjectTypes = [Artech.Genexus.Common.ObjClass.Procedure];
			Description = "Procedure used to customize Import from CSV generated objects.";
			// Visibility follows the ImportFromCsvProperty supplied by the subclass.
			VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
		}
		protected abstract ImportFromCsvProperty ImportFromCsvProperty { get; }
	}
}
