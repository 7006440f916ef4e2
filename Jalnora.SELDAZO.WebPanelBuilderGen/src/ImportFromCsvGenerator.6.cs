/*
 * Sets up CSV import for a grid by yielding, in order, an import procedure generator, a preview
 * procedure generator and the preview panel generator. Its gating, object name and position come
 * from the grid node and global settings. It shares the grid's export support check with the Excel
 * export.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvGenerator : ImportExportGenerator
    {
        private GridNode gridNode { get { return (GridNode)this.iGrid; } }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            // The import procedure is named from the report type, while the preview below uses the
            // literal ImportFromCSVPreview with different casing.
            yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
            yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
            yield return ImportFromCsvPreviewPanelGenerator;
        }

        public override Common.Report.ReportTypes Id => ReportTypes.ImportFromCsv;
        public override string GetObjectName() { return gridNode.ImportFromCsvGeneratedObjectName; }
        public override string Position { get { return GlobalSettings.ImportFromCsvStandardAction.Layout; } }
        /// <summary>
        /// Import is offered only when enabled on the grid and the grid passes the same support
        /// check used by export.
        /// </summary>
        public override bool ShouldBeGenerated { get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); } }

        public override string ControlId { get { return "ImportFromCsvCtl"; } }
        public override string EventId { get { return "ImportFromCsv"; } }
        /// <summary>
        /// A null condition means the import action has no display condition of its own.
        /// </summary>
        public override string Condition { get { return null; } }

        protected override IBaseReportHelper GetExportHelper() { return CollectionProcessingObject.BaseReportHelper; }
    }
}
