/*
 * Adapts one grid node's CSV export settings to the ExportObject contract. It supplies the
 * generated object's name, whether to generate it, the layout procedure, and which grid columns go
 * into the file.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToCsvObject : ExportObject
    {
        public ExportToCsvObject(GridNode gridNode) : base(gridNode)
        {
        }

        public override string GeneratedObjectName
        {
            get
            {
                return _gridNode.ExportToCsvGeneratedObjectName;
            }
        }

        public override bool ShouldBeGenerated
        {
            get
            {
                return _gridNode.ExportToCsv;
            }
        }

        public override Procedure LayoutProcedure
        {
            get
            {
                // The 'as' cast yields null rather than throwing when the configured layout object
                // is not a Procedure.
                return _gridNode.ExportToCsvLayoutProcedure as Procedure;
            }
        }

        /// <summary>
        /// Walks the grid's column children lazily and in order. It yields only attribute and
        /// variable columns flagged for CSV import/export and skips every other kind of child.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            foreach (var child in _gridNode.GetChildByType<GridColumnsNode>().Children)
            {
                if (child is AttributeNode && (child as AttributeNode).UseInCSVImportExport)
                    yield return child as IDataItem;

                if (child is VariableNode && (child as VariableNode).UseInCSVImportExport)
                    yield return child as IDataItem;
            }
        }
    }
}
