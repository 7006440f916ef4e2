/*
 * Binds the shared import error policy property to this builder's ImportFromCsvProperty singleton.
 * That singleton serves both as the parent the base class reads and as the source of this
 * property's visibility.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ImportErrorManagementPolicyProperty : Common.PropertyDefinitions.ImportErrorManagementPolicyProperty
	{
		public static ImportErrorManagementPolicyProperty Instance { get; } = new ImportErrorManagementPolicyProperty();

		protected override Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty => PropertyDefinitions.ImportFromCsvProperty.Instance;

		/// <summary>
		/// Visibility follows the CSV import flag returned by the override above.
		/// </summary>
		protected ImportErrorManagementPolicyProperty() => VisibleResolver = new ImportFromCsvProperty.ChildVisibleResolver(ImportFromCsvProperty);
	}
}
