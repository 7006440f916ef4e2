// K2BESCustomProperties adds UseInCSVImportExportProperty.Instance to the attribute and variable
// elements, and their Load reads it; it is the pattern's own kind of 001's abstract UseInCSVImportExportProperty.
// As 006's UseInCSVImportExportProperty, it is the single instance of 001's definition.
namespace GarmeLin.GarroTix.PropertiesDefinition
{
	public class UseInCSVImportExportProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.UseInCSVImportExportProperty
	{
		public static UseInCSVImportExportProperty Instance { get; } = new UseInCSVImportExportProperty();
	}
}
