/*
 * Builds the CSV export action for a grid. The base class receives the CSV standard action from
 * global settings, and the constructor builds an ExportToCsv report around an ExportToCsvObject,
 * whose column filter uses the CSV import/export flag. GetGeneratedObjects yields one procedure
 * generator for that report, tagged with the Csv report type name.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// Generates ExportToCsv logic for a grid column node.
    /// </summary>
    public class ExportToCsvGenerator : ImportExportGenerator
    {
        private GridNode GridNode
        {
            get { return (GridNode)iGrid; }
        }

        private ExportToCsv ExportToCsvReport { get; }

        public ExportToCsvGenerator(GridNode gridNode) : base(gridNode, GlobalSettings.GetExportCsvStandardAction(gridNode.Model))
        {
            ExportToCsvReport = new ExportToCsv(gridNode, new ExportToCsvObject(gridNode), gridNode.Model);
        }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(ExportToCsvReport, ReportTypes.Csv.ToString(), this);
        }

        public override ReportTypes Id
        {
            get { return ReportTypes.Csv; }
        }

        public override string GetObjectName()
        {
            return GridNode.ExportToCsvGeneratedObjectName;
        }

        public override string Position
        {
            get { return ExportToCsvReport.ExportAction.Layout; }
        }

        /// <summary>
        /// Requires both the grid's ExportToCsv flag and IsExportSupported, whereas
        /// ExportToCsvObject.ShouldBeGenerated checks only the flag.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return GridNode.ExportToCsv && GridNode.IsExportSupported(); }
        }

        public override string ControlId
        {
            get { return "ExportToCsvControl"; }
        }

        public override string EventId
        {
            get { return "ExportToCsvEvent"; }
        }

        public override string Condition
        {
            // Null when the grid has no CSV condition, because of the ?. operator.
            get { return GridNode.ExportToCsvCondition?.StrCode; }
        }

        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
