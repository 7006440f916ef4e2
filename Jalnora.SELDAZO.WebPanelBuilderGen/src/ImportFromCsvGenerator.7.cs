/*
 * Builds CSV import support for a grid on top of ImportExportGenerator. GetGeneratedObjects yields
 * three objects: the import procedure, a preview procedure and the preview panel generator. The
 * remaining overrides supply the ids, layout and object name to the base. Generation depends on
 * the grid's import flag and on the same support check that export uses.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvGenerator :ImportExportGenerator
    {

        private GridNode gridNode { get { return (GridNode)this.iGrid; } }

        public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
        {
            // The import procedure is named from the ReportTypes value, while the preview
            // procedure at the next yield uses a fixed name.
            yield return new ImportExportProcedureGenerator(this.ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
            yield return new ImportExportProcedureGenerator(this.ImportFromCsvPreview, "ImportFromCSVPreview", this);
            // The panel generator is yielded as is rather than wrapped, so the same object is
            // returned on every enumeration.
            yield return this.ImportFromCsvPreviewPanelGenerator;
        }

        public override ReportTypes Id 
        {
            get { return ReportTypes.ImportFromCsv; }
        }
        public override string GetObjectName()
        {
            return gridNode.ImportFromCsvGeneratedObjectName;
        }

        public override string Position
        {
            get
            {
                // The layout is read from the global setting on every call instead of from a
                // stored model.
                var standardAction = GlobalSettings.ImportFromCsvStandardAction;
                return standardAction.Layout;
            }
        }

        public override bool ShouldBeGenerated
        {
            get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); }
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
            // No condition is given, whereas the export generator takes its condition from the
            // grid.
            get { return null; }
        }

        protected override IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }

    }
}
