/*
 * Base for the CSV import objects built from one grid node. It reads the three generated object
 * names stored on the grid and takes the layout procedure from the grid's CSV import settings. It
 * is generated only when CSV import is enabled on that node, and it picks which grid columns take
 * part. ImportFromCsvObject and ImportFromCsvPreviewObject override only GeneratedObjectName, each
 * choosing one of those names.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.Collections;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public abstract class ImportFromCsvAbstractObject : ExportObject, IImportHelper
    {
        public ImportFromCsvAbstractObject(GridNode gridNode) : base(gridNode) { }

        public string ImportProcedureName
        {
            get { return _gridNode.ImportFromCsvGeneratedObjectName; }
        }

        public string ImportPreviewProcedureName
        {
            get { return _gridNode.ImportFromCsvPreviewGeneratedObjectName; }
        }

        public string ImportPreviewWebPanelName
        {
            get { return _gridNode.ImportFromCsvPreviewPanelGeneratedObjectName; }
        }

        public override bool ShouldBeGenerated
        {
            get
            {
                return _gridNode.ImportFromCsvEnabled;
            }
        }

        public override Procedure LayoutProcedure
        {
            get { return _gridNode.ImportFromCsvLayoutProcedure; }
        }

        /// <summary>
        /// Walks the children of the grid's columns node in order and yields only attribute or
        /// variable columns whose UseInCSVImportExport flag is set. Any other child kind, or a
        /// column with the flag off, is skipped, so the result can be shorter than the grid.
        /// </summary>
        public override IEnumerable<IDataItem> ItemsToPrint()
        {
            var usedColumnsCollection = _gridNode.GetChildByType<GridColumnsNode>();

            foreach (var column in usedColumnsCollection.Children)
            {
                if (((column as AttributeNode) != null) && (column as AttributeNode).UseInCSVImportExport)
                    yield return column as IDataItem;
                else if ((column as VariableNode) != null && (column as VariableNode).UseInCSVImportExport)
                    yield return column as IDataItem;
                else
                    continue;
            }
        }
    }
}
