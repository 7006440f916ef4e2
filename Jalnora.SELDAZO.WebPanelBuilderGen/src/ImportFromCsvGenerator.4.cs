/*
 * Describes the import-from-CSV action for a grid, which is generated only when the grid enables
 * CSV import and supports export. When enumerated, it yields two procedure generators and then the
 * preview panel generator. Its object name and layout position come from the grid node and global
 * settings, and its export helper comes from the collection processing object.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvGenerator : ImportExportGenerator
	{
		private GridNode gridNode
		{
			get
			{
				// An explicit cast, so it throws InvalidCastException if iGrid holds a non-null
				// object that is not a GridNode.
				return (GridNode)iGrid;
			}
		}

		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			// Items are produced lazily in this order: the import procedure, the preview
			// procedure, then the panel generator; both procedure generators receive this
			// generator.
			yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
			yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
			yield return ImportFromCsvPreviewPanelGenerator;
		}

		public override ReportTypes Id { get { return ReportTypes.ImportFromCsv; } }
		public override string GetObjectName() { return gridNode.ImportFromCsvGeneratedObjectName; }
		public override string Position { get { return GlobalSettings.GetImportFromCsvStandardAction(gridNode.Model).Layout; } }
		public override bool ShouldBeGenerated { get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); } }
		public override string ControlId { get { return "ImportFromCsvCtl"; } }
		public override string EventId { get { return "ImportFromCsv"; } }
		public override string Condition { get { return null; } }

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
