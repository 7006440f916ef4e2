// Written for a gap: K2BESCustomProperties adds UseInCSVImportExportProperty.Instance to the attribute and variable
// elements, and their Load reads it; 001's UseInCSVImportExportProperty is abstract and no 009 file declares the
// pattern's own. Written after 006's UseInCSVImportExportProperty: the single instance of 001's definition.
namespace GarmeLin.GarroTix.PropertiesDefinition
{
	public class UseInCSVImportExportProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.UseInCSVImportExportProperty
	{
		public static UseInCSVImportExportProperty Instance { get; } = new UseInCSVImportExportProperty();
	}
}
