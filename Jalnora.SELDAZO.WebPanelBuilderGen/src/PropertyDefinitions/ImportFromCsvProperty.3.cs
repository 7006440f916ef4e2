/*
 * Specializes the common CSV-import property with its own singleton and a resolver that takes the
 * base transaction from the grid node owning the properties.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class ImportFromCsvProperty : Common.PropertyDefinitions.ImportFromCsvProperty
	{
		public new static ImportFromCsvProperty Instance { get; } = new ImportFromCsvProperty();

		protected class localVisibleResolver : AbstractVisibleResolver
		{
			protected override Transaction GetBaseTransaction (IPropertyBag properties)
			{
				// If no owning GridNode is found, `?.` returns null instead of calling GetBaseTrn,
				// so the resolver gets no transaction.
				return CommonHelpers.GetOwnerNode<GridNode> (properties)?.GetBaseTrn ();
			}
		}
	}
}
