/*
 * Describes a grid's CSV import action: whether it is generated, its control and event ids, its
 * layout position, its object name and the objects it produces. Settings come from the grid node
 * held by the base class as iGrid and from the model's global settings.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System.Collections;
using System.Collections.Generic;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvGenerator : ImportExportGenerator
    {
        /// <summary>
        /// Casts iGrid on every read, so the base grid must be a GridNode for these members to
        /// work.
        /// </summary>
        private GridNode gridNode
        {
            get { return (GridNode) this.iGrid; }
        }
        /// <summary>
        /// Lazily yields, in this order, the import procedure named after the ImportFromCsv report
        /// type, a preview procedure, and the preview panel generator; both procedure generators
        /// receive this generator.
        /// </summary>
        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            yield return
                new ImportExportProcedureGenerator(ImportFromCsv,
                    ReportTypes.ImportFromCsv.ToString(), this);
            yield return
                new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
            yield return ImportFromCsvPreviewPanelGenerator;
        }

        public override ReportTypes Id
        {
            get { return ReportTypes.ImportFromCsv; }
        }

        public override string GetObjectName()
        {
            return this.gridNode.ImportFromCsvGeneratedObjectName;
        }

        public override string Position
        {
            get { return GlobalSettings.GetImportFromCsvStandardAction(this.gridNode.Model).Layout; }
        }

        /// <summary>
        /// Generation needs both the grid's CSV import flag and its export support.
        /// </summary>
        public override bool ShouldBeGenerated
        {
            get { return this.gridNode.ImportFromCsvEnabled && this.gridNode.IsExportSupported(); }
        }

        public override string ControlId
        {
            get { return "ImportFromCsvCtl"; }
        }

        public override string EventId
        {
            get { return "ImportFromCsv"; }
        }
        public override string Condition
        {
            get { return null; }
        }

        /// <summary>
        /// Takes the report helper from the collection-processing object rather than from the grid
        /// node.
        /// </summary>
        protected override Common.IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
