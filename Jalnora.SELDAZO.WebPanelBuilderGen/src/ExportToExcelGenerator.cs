/*
 * Builds the Excel export action for a grid. The base class receives the export standard action
 * from global settings, and the constructor builds an ExportToExcel report around a plain
 * ExportObject, so the printed columns are those that are both Visible and UseInExport.
 * GetGeneratedObjects yields one procedure generator for that report.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    /// <summary>
    /// Generates Excel logic for a grid column node.
    /// Generates the Excel logic and if the record must be exported updates the counter and sets the cell formats.
    /// </summary>
    public class ExportToExcelGenerator : ImportExportGenerator
    {
        private GridNode gridNode
        {
            get { return (GridNode)iGrid; }
        }

        public ExportToExcel ExportToExcel { get; }

        public ExportToExcelGenerator(GridNode gridNode): base(gridNode, GlobalSettings.GetExportStandardAction(gridNode.Model))
        {
            ExportToExcel = new ExportToExcel(gridNode, new ExportObject(gridNode), gridNode.Model);
        }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(ExportToExcel, ReportTypes.Excel.ToString(), this);
        }
        
        /// <summary>
        /// Id is ReportTypes.Export, while the generated procedure is tagged with the Excel report
        /// type name; both values are used as they stand.
        /// </summary>
        public override ReportTypes Id
        {
            get { return ReportTypes.Export; }
        }

        public override string Position => ExportToExcel.ExportStandardAction.Layout;

        /// <summary>
        /// Only the grid's Export flag is checked here; unlike the CSV generator, IsExportSupported
        /// is not consulted.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return gridNode.Export; }
        }

        public override string ControlId
        {
            get { return "ExportControl"; }
        }

        public override string EventId
        {
            get { return "ExportEvent"; }
        }

        public override string Condition
        {
            // The condition is returned as the grid stores it, with no null-conditional access.
            get { return gridNode.ExportCondition; }
        }

        public override string GetObjectName()
        {
            return gridNode.GeneratedExportObjectName;
        }

        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
