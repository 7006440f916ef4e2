/*
 * Describes the CSV import action of a grid for code generation. Unlike export, it produces three
 * objects in a fixed order: the import procedure, a preview procedure and the preview panel
 * generator. Its position comes from the global import action settings, and it has no condition.
 */
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvGenerator : ImportExportGenerator
	{
		private GridNode gridNode
		{
			get { return (GridNode)iGrid; }
		}

		/// <summary>
		/// The lazy iterator yields each object only when the caller enumerates it, in this order.
		/// </summary>
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
			// The preview procedure gets a fixed literal name instead of a ReportTypes value.
			yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
			yield return ImportFromCsvPreviewPanelGenerator;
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
			get { return GlobalSettings.ImportFromCsvStandardAction.Layout; }
		}

		public override bool ShouldBeGenerated
		{
			// Import must be enabled on the grid, and the grid must pass the same export-support
			// check used for Excel export.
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
			// A null condition is returned here, where the Excel generator reads its condition
			// from the grid.
			get { return null; }
		}

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
