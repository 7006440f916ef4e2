/*
 * Narrows the shared UniqueProperty so it is shown only for grids with a base table, or with an
 * inferred for-each and no base table; other grid types hide it.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.ExtendProperties;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class UniqueProperty : Jalnora.SELDAZO.Common.ExtendProperties.UniqueProperty
    {
        protected UniqueProperty()
        {
            VisibleResolver = new LocalVisibleResolver();
        }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static UniqueProperty Instance { get; } = new UniqueProperty();

        protected class LocalVisibleResolver : IVisibleResolver
        {
            #region IResolver Members

            public string[] GetDependencies()
            {
                // No other property is declared as affecting visibility.
                return new string[] { };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // The owner is expected to be a BaseGridNode, and the result depends only on its
                // GridType.
                BaseGridNode gridNode = ObjectDesignerResolverHelper.GetOwnerNode<BaseGridNode>(properties);
                return gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable || gridNode.GridType == BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered;
            }
            #endregion
        }
    }
}
