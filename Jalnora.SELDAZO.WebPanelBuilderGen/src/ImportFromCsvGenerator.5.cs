/*
 * Builds the CSV import action for a grid. It exposes the grid through a cast of the inherited
 * grid reference and yields the generators for the import procedure, its preview procedure and a
 * preview panel. Whether anything is generated depends on the grid's import flag and export
 * support. Fixed control and event identifiers plus a configured layout position place the action.
 */
using System.Collections.Generic;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.xpz;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvGenerator : ImportExportGenerator
    {
        /// <summary>
        /// Throws if the inherited grid is not a GridNode, so this generator must only be attached
        /// to grid nodes.
        /// </summary>
        private GridNode gridNode
        {
            get { return (GridNode)iGrid; }
        }

        /// <summary>
        /// Generators are produced lazily in this order: import procedure, preview procedure, then
        /// the preview panel generator.
        /// </summary>
        public override IEnumerable<Jalnora.SELDAZO.Common.Interop.IObjectGenerator> GetGeneratedObjects()
        {
            yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
            // The preview procedure's name is a fixed string, unlike the first, which uses the
            // report type's enum name.
            yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
            yield return ImportFromCsvPreviewPanelGenerator;
        }

        public override Jalnora.SELDAZO.Common.Report.ReportTypes Id
        {
            get { return ReportTypes.ImportFromCsv; }
        }

        public override string GetObjectName()
        {
            return gridNode.ImportFromCsvGeneratedObjectName;
        }

        public override string Position
        {
            get { return GlobalSettings.ImportFromCsvStandardAction.Layout; }
        }

        public override bool ShouldBeGenerated
        {
            get
            {
                // Both conditions must hold, so enabling import on a grid that does not support
                // export produces nothing.
                return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported();
            }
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
        /// Reuses the report helper of the collection processing object rather than creating one.
        /// </summary>
        protected override Jalnora.SELDAZO.Common.IBaseReportHelper GetExportHelper()
        {
            return CollectionProcessingObject.BaseReportHelper;
        }
    }
}
