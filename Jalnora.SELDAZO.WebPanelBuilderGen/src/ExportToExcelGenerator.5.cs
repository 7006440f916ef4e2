/*
 * Builds the Excel export for a grid on top of ImportExportGenerator. The constructor passes the
 * grid and the global export standard action to the base, then wraps the grid in an ExportToExcel
 * model. The overrides report the control and event ids, layout position, condition and object
 * name for that export. GetGeneratedObjects yields one procedure generator built from the model,
 * and ShouldBeGenerated gates the whole export on the grid's settings.
 */
using System.Collections.Generic;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToExcelGenerator : ImportExportGenerator
    {

        /// <summary>
        /// Casting the base's iGrid is valid because the constructor hands a GridNode to the base.
        /// </summary>
        private GridNode gridNode { get { return (GridNode)this.iGrid; } }

        private ExportToExcel exportToExcel;

        public ExportToExcel ExportToExcel { get { return exportToExcel; } }

        public ExportToExcelGenerator(GridNode gridNode)
            : base(gridNode, GlobalSettings.ExportStandardAction)
        {
            // The model is built once, so Position and every generated procedure read this same
            // instance.
            this.exportToExcel = new ExportToExcel(gridNode, new ExportObject(gridNode), gridNode.Model);
        }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            // Being an iterator, this creates a new procedure generator each time the sequence is
            // enumerated.
            yield return new ImportExportProcedureGenerator(ExportToExcel, ReportTypes.ExportToExcel.ToString(), this);
        }

        public override ReportTypes Id
        {
            get { return ReportTypes.ExportToExcel; }
        }

        public override string Position
        {
            get { return ExportToExcel.ExportStandardAction.Layout; }
        }

        public override bool ShouldBeGenerated
        {
            // The export needs both the grid's Export flag and a positive support check.
            get { return gridNode.Export && gridNode.IsExportSupported(); }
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
