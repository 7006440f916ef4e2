/*
 * Generates the CSV import action for a grid node. GetGeneratedObjects yields three generators in
 * order: the import procedure, the preview procedure and the preview panel generator. The
 * overrides give the base class the report type, layout, control and event ids and the generated
 * object name, with no condition.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.QueryGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.TemplateDataModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public partial class ImportFromCsvGenerator : ImportExportGenerator
	{
		private GridNode gridNode
		{
			get { return (GridNode)iGrid; }
		}

		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
			// Unlike the import procedure, the preview procedure's name is a literal string rather
			// than an enum value.
			yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
			// The panel generator is yielded as it is, not wrapped in a procedure generator.
			yield return ImportFromCsvPreviewPanelGenerator;
		}

		public override ReportTypes Id { get { return ReportTypes.ImportFromCsv; } }
		public override string GetObjectName() { return gridNode.ImportFromCsvGeneratedObjectName; }
		public override string Position { get { return GlobalSettings.ImportFromCsvStandardAction.Layout; } }
		/// <summary>
		/// Requires CSV import to be enabled and applies the same support check that export uses.
		/// </summary>
		public override bool ShouldBeGenerated { get { return gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported(); } }
		public override string ControlId { get { return "ImportFromCsvCtl"; } }
		public override string EventId { get { return "ImportFromCsv"; } }
		/// <summary>
		/// Returns no condition for this action.
		/// </summary>
		public override string Condition { get { return null; } }

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}

	}
}
