/*
 * Serves as the base for generating CSV import objects from a grid node. It reads from the node
 * the names of the import procedure, its preview procedure and its preview web panel for
 * IImportHelper, and gates generation on the node's import flag. It selects columns by the same
 * UseInCSVImportExport flag that the export uses, so import and export share one column set.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
    {
        public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode)
        {
        }

        public string ImportProcedureName
        {
            get
            {
                return _gridNode.ImportFromCsvGeneratedObjectName;
            }
        }

        public string ImportPreviewProcedureName
        {
            get
            {
                return _gridNode.ImportFromCsvPreviewGeneratedObjectName;
            }
        }

        public string ImportPreviewWebPanelName
        {
            get
            {
                return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName;
            }
        }

        /// <summary>
        /// Import has its own flag, separate from the node's ExportToCsv flag, so either can be
        /// generated without the other.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get
            {
                return _gridNode.ImportFromCsvEnabled;
            }
        }

        public override Procedure LayoutProcedure
        {
            get
            {
                // Returns null, not an exception, when the configured layout object is not a
                // Procedure.
                return _gridNode.ImportFromCsvLayoutProcedure as Procedure;
            }
        }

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
