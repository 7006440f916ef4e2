/*
 * Sets up Excel export for a grid. The constructor wraps the grid node, a new export object and
 * the grid's model in an ExportToExcel. GetGeneratedObjects hands that object to a single export
 * procedure generator. The overrides supply fixed control and event ids, take the position from
 * the export's standard action layout, and read the condition and object name from the grid node.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ExportToExcelGenerator : ImportExportGenerator
    {
        private ExportToExcel exportToExcel;

        /// <summary>
        /// Casts the base class's iGrid field, so this throws if the grid given to the base is not
        /// a GridNode.
        /// </summary>
        private GridNode gridNode { get { return (GridNode)this.iGrid; } }

        public ExportToExcel ExportToExcel { get { return exportToExcel; } }

        public ExportToExcelGenerator(GridNode gridNode) : base(gridNode, GlobalSettings.ExportStandardAction)
        {
            // The grid's model must be a KBModel or this cast throws during construction.
            ExportToExcel gridExportObject = new ExportToExcel(gridNode, new ExportObject(gridNode), (KBModel)gridNode.Model);
            exportToExcel = gridExportObject;
        }

        /// <summary>
        /// Because this is an iterator, each enumeration creates a new procedure generator sharing
        /// the same ExportToExcel.
        /// </summary>
        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(ExportToExcel, ReportTypes.ExportToExcel.ToString(), this);
        }

        public override Common.Report.ReportTypes Id { get { return ReportTypes.ExportToExcel; } }
        public override string Position { get { return ExportToExcel.ExportStandardAction.Layout; } }
        /// <summary>
        /// Generation needs both the grid's Export flag and its support check; either being false
        /// skips it.
        /// </summary>
        public override bool ShouldBeGenerated { get { return gridNode.Export && gridNode.IsExportSupported(); } }
        public override string ControlId { get { return "ExportControl"; } }
        public override string EventId { get { return "ExportEvent"; } }
        public override string Condition { get { return gridNode.ExportCondition; } }

        public override string GetObjectName() { return gridNode.GeneratedExportObjectName; }

        protected override IBaseReportHelper GetExportHelper() { return CollectionProcessingObject.BaseReportHelper; }
    }
}
