/*
 * Sets up CSV export of a grid. The constructor builds one ExportToCsv report from the grid node,
 * a new ExportToCsvObject and the node's model. That report feeds both the single procedure
 * generator that GetGeneratedObjects yields and the Position layout. The node's ExportToCsv flag
 * decides whether anything is generated, and its optional condition becomes the Condition text.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToCsvGenerator : ImportExportGenerator
    {
        /// <summary>
        /// The cast runs on every access and throws InvalidCastException if iGrid is not a
        /// GridNode.
        /// </summary>
        private GridNode gridNode { get { return (GridNode)this.iGrid; } }
        private ExportToCsv exportToCsvReport { get; }

        public ExportToCsvGenerator(GridNode gridNode)
            : base(gridNode, GlobalSettings.GetExportCsvStandardAction(gridNode.Model))
        {
            // The report is created once here and shared by GetGeneratedObjects and Position.
            this.exportToCsvReport = new ExportToCsv(gridNode, new ExportToCsvObject(gridNode), gridNode.Model);
        }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            // This is an iterator, so nothing is built until enumeration, and each enumeration
            // creates a new generator tagged "Csv".
            yield return new ImportExportProcedureGenerator(this.exportToCsvReport, ReportTypes.Csv.ToString(), this);
        }

        public override ReportTypes Id { get { return ReportTypes.Csv; } }
        public override string GetObjectName() { return gridNode.ExportToCsvGeneratedObjectName; }
        public override string Position { get { return this.exportToCsvReport.ExportAction.Layout; } }

        public override bool ShouldBeGenerated { get { return gridNode.ExportToCsv; } }
        public override string ControlId { get { return "ExportToCsvControl"; } }
        public override string EventId { get { return "ExportToCsvEvent"; } }
        public override string Condition
        {
            get
            {
                ConditionProperty conditionProperty = gridNode.ExportToCsvCondition;
                // A missing condition yields null rather than an empty string.
                return conditionProperty == null ? null : conditionProperty.StrCode;
            }
        }

        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
