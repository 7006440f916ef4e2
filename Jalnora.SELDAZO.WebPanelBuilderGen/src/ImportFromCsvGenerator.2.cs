/*
 * Generates the import-from-CSV action for a grid by producing a preview procedure, an import
 * procedure and a preview panel. The object name, layout position and enablement all come from the
 * grid node and its model's global settings. Generation applies only when CSV import is enabled
 * and the grid supports export.
 */
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Interop;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.GXInteraction;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvGenerator : ImportExportGenerator
	{
		/// <summary>
		/// Casts the inherited grid on every access.
		/// </summary>
		private GridNode gridNode => (GridNode)iGrid;

		/// <summary>
		/// The objects are yielded lazily, so each enumeration creates new procedure generators in
		/// this order.
		/// </summary>
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
			// The import procedure is named after the event enum value, matching Id.
			yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsvEvent.ToString(), this);
			yield return ImportFromCsvPreviewPanelGenerator;
		}

		public override ReportTypes Id => ReportTypes.ImportFromCsvEvent;

		public override string GetObjectName()
		{
			return gridNode.ImportFromCsvGeneratedObjectName;
		}

		public override string Position => GlobalSettings.GetImportFromCsvStandardAction(gridNode.Model).Layout;
		public override bool ShouldBeGenerated => gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported();

		public override string ControlId => "ImportFromCsvCtl";
		public override string EventId => "ImportFromCsv";
		public override string Condition => null;

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
