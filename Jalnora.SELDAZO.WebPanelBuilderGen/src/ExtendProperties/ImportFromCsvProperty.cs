/*
 * Internal singleton specialization of the common import-from-CSV property, with a default of
 * false and its own visibility resolver. The resolver supplies the base transaction by finding the
 * GridNode that owns the property bag and asking it for its base transaction.
 */
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties
{
	internal class ImportFromCsvProperty : Common.ExtendProperties.ImportFromCsvProperty
	{
		public static ImportFromCsvProperty Instance
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return _instance;
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected ImportFromCsvProperty()
		{
			DefaultValue = false;
			// Visibility is decided through the nested resolver, which works from the owning
			// grid's base transaction.
			VisibleResolver = new localVisibleResolver();
		}

        protected class localVisibleResolver : AbstractVisibleResolver
        {
            protected override Artech.Genexus.Common.Objects.Transaction GetBaseTransaction(IPropertyBag properties)
            {
                // Looks up the GridNode that owns this property bag.
                GridNode gridNode = Jalnora.SELDAZO.ObjectDesigner.Resolvers.ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);

                // If no GridNode owner is found, the null-conditional yields null instead of
                // calling GetBaseTrn.
                return gridNode?.GetBaseTrn();
            }
        }

        private static readonly ImportFromCsvProperty _instance = new ImportFromCsvProperty();
	}
}
