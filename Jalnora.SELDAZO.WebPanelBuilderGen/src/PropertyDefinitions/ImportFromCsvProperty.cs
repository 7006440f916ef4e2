/*
 * Defines this builder's CSV import flag, false by default. The shared base resolver decides its
 * visibility from the grid's base transaction, which the local resolver supplies.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class ImportFromCsvProperty : Common.PropertyDefinitions.ImportFromCsvProperty
	{
		public static ImportFromCsvProperty Instance { get; } = new ImportFromCsvProperty();

		protected ImportFromCsvProperty() : base(new localVisibleResolver()) => DefaultValue = false;

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			/// <summary>
			/// Returns null when the owner is not a GridNode; otherwise returns the owning grid's
			/// base transaction.
			/// </summary>
			protected override Artech.Genexus.Common.Objects.Transaction GetBaseTransaction(IPropertyBag properties) => ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties)?.GetBaseTrn();
		}
	}
}
