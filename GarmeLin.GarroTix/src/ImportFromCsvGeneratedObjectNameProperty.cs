// K2BESCustomProperties adds ImportFromCsvGeneratedObjectNameProperty,
// ImportFromCsvPreviewGeneratedObjectNameProperty and ImportFromCsvPreviewPanelGeneratedObjectNameProperty (their
// Instance) to the modes element; these are the pattern's own kinds of 001's three abstract ones. As
// ImportFromCsvLayoutObjectProperty beside it, each connects 001's definition to this pattern's ImportFromCsvProperty.
namespace GarmeLin.GarroTix
{
	public class ImportFromCsvGeneratedObjectNameProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty
	{
		public static ImportFromCsvGeneratedObjectNameProperty Instance { get; } = new ImportFromCsvGeneratedObjectNameProperty();

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty { get { return GarroTix.ImportFromCsvProperty.Instance; } }
	}

	public class ImportFromCsvPreviewGeneratedObjectNameProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty
	{
		public static ImportFromCsvPreviewGeneratedObjectNameProperty Instance { get; } = new ImportFromCsvPreviewGeneratedObjectNameProperty();

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty { get { return GarroTix.ImportFromCsvProperty.Instance; } }
	}

	public class ImportFromCsvPreviewPanelGeneratedObjectNameProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvPreviewPanelGeneratedObjectNameProperty
	{
		public static ImportFromCsvPreviewPanelGeneratedObjectNameProperty Instance { get; } = new ImportFromCsvPreviewPanelGeneratedObjectNameProperty();

		protected override Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty { get { return GarroTix.ImportFromCsvProperty.Instance; } }
	}
}
