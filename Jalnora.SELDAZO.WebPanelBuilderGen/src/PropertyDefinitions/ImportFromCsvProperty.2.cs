/*
 * Specializes the shared CSV import property for this generator and exposes its own singleton
 * Instance. Its visibility resolver only supplies the base transaction, which it takes from the
 * grid node that owns the property bag. The abstract base resolver makes the visibility decision
 * itself.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class ImportFromCsvProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ImportFromCsvProperty
	{
		// Static..
		public static ImportFromCsvProperty Instance { get; private set; }
		static ImportFromCsvProperty()
		{
			Instance = new ImportFromCsvProperty();
		}

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			/// <summary>
			/// Get the base transaction from the GridNode
			/// </summary>
			protected override Transaction GetBaseTransaction(IPropertyBag properties)
			{
				GridNode node = ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);
				// When no owning grid node is found, this returns null instead of throwing.
				return node?.GetBaseTrn();
			}
		}
	}
}
