/*
 * Sets up Excel export of a grid. It builds one ExportToExcel report from the grid node, a new
 * ExportObject and the node's model. That report feeds the single procedure generator tagged
 * "Excel" and the Position layout. The node's Export flag and ExportCondition string control
 * generation.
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
    public class ExportToExcelGenerator: ImportExportGenerator
    {
        private GridNode gridNode { get { return (GridNode)this.iGrid; } }

        public ExportToExcel ExportToExcel { get; }

        public ExportToExcelGenerator(GridNode gridNode)
            : base(gridNode, GlobalSettings.GetExportStandardAction(gridNode.Model))
        {
            // The report is built once and exposed publicly, so callers and GetGeneratedObjects
            // use the same instance.
            this.ExportToExcel = new ExportToExcel(gridNode, new ExportObject(gridNode), gridNode.Model);
        }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(this.ExportToExcel, ReportTypes.Excel.ToString(), this);
        }

        public override ReportTypes Id { get { return ReportTypes.Excel; } }
        public override string Position { get { return this.ExportToExcel.ExportStandardAction.Layout; } }
        public override bool ShouldBeGenerated { get { return gridNode.Export; } }
        public override string ControlId { get { return "ExportControl"; } }
        public override string EventId { get { return "ExportEvent"; } }
        /// <summary>
        /// Unlike the CSV generator, the node already stores this condition as a string, so it is
        /// passed through unchanged, null included.
        /// </summary>
        public override string Condition { get { return gridNode.ExportCondition; } }

        public override string GetObjectName() { return gridNode.GeneratedExportObjectName; }
        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
