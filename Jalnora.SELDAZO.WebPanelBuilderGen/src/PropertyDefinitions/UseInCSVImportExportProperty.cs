/*
 * Narrows the shared CSV import/export column property so it appears only for columns of a grid
 * that generates an export. A node qualifies when its parent is a GridColumnsNode and the grid
 * above that has its Export or its ExportToCsv generator marked to be generated.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class UseInCSVImportExportProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.UseInCSVImportExportProperty
    {
        protected UseInCSVImportExportProperty()
        {
            VisibleResolver = new LocalVisibleResolver();
        }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static UseInCSVImportExportProperty Instance { get; } = new UseInCSVImportExportProperty();

        class LocalVisibleResolver : IVisibleResolver
        {

            #region IResolver Members

            public string[] GetDependencies()
            {
                return new string[] { };
            }

            public bool IsVisible(IPropertyBag properties)
            {
                BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
                // The is check short-circuits the rest, so the grandparent is cast to GridNode
                // only for nodes directly under a columns node. With both generators off, the
                // property is hidden.
                return node.Parent is GridColumnsNode && ((node.Parent.Parent as GridNode).ExportGenerators.Get(Common.Report.ReportTypes.Export).ShouldBeGenerated || (node.Parent.Parent as GridNode).ExportGenerators.Get(Common.Report.ReportTypes.ExportToCsv).ShouldBeGenerated);
            }

            #endregion
        }
    }

}
