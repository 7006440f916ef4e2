/*
 * Binds the shared CSV import layout object property to this builder by returning the local
 * ImportFromCsvProperty singleton as its parent import flag.
 */
using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ImportFromCsvLayoutObjectProperty : Common.PropertyDefinitions.ImportFromCsvLayoutObjectProperty
	{
		public static ImportFromCsvLayoutObjectProperty Instance { get; } = new ImportFromCsvLayoutObjectProperty();

		protected override Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty => PropertyDefinitions.ImportFromCsvProperty.Instance;

		protected ImportFromCsvLayoutObjectProperty()
		{
		}
	}
}
