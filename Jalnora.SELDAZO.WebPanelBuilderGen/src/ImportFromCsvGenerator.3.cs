/*
 * Describes the import-from-CSV action for a grid: whether it is generated, its control, event,
 * layout position and name, and the objects produced for it.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvGenerator : ImportExportGenerator
    {
        /// <summary>
        /// Reads the base class's grid reference as a GridNode; the cast throws if it holds another
        /// grid type.
        /// </summary>
        private Nodes.GridNode gridNode
        {
            get { return (Nodes.GridNode)this.iGrid; }
        }

        /// <summary>
        /// Yields, in order, an import procedure, a preview procedure and the preview panel
        /// generator; as an iterator, nothing is created until it is enumerated.
        /// </summary>
        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(this.ImportFromCsv, ReportTypes.ImportFromCSV.ToString(), this);
            yield return new ImportExportProcedureGenerator(this.ImportFromCsvPreview, "ImportFromCSVPreview", this);
            yield return this.ImportFromCsvPreviewPanelGenerator;
        }

        public override ReportTypes Id { get { return ReportTypes.ImportFromCSV; } }
        public override string GetObjectName() { return gridNode.ImportFromCsvGeneratedObjectName; }
        public override string Position { get { return GlobalSettings.GetImportFromCsvStandardAction(gridNode.Model).Layout; } }
        /// <summary>
        /// Both the grid's import flag and its export support must hold.
        /// </summary>
        public override bool ShouldBeGenerated { get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); } }
        public override string ControlId { get { return "ImportFromCsvCtl"; } }
        public override string EventId { get { return "ImportFromCsv"; } }
        public override string Condition { get { return null; } }
        protected override IBaseReportHelper GetExportHelper() { return CollectionProcessingObject.BaseReportHelper; }
    }
}
