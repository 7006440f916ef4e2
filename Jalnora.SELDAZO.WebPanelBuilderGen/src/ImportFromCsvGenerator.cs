/*
 * Sets up the CSV import action for a grid node. It yields the generators for the import
 * procedure, the preview procedure and the preview panel. It reads the object name, the button
 * layout and whether the action is enabled from that grid node and from the model's global
 * settings.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvGenerator: ImportExportGenerator
	{
		private GridNode gridNode
		{
			get
			{
				// The cast through object throws InvalidCastException when iGrid is not a
				// GridNode, so every member that uses gridNode depends on this.
				return ( GridNode )( object )iGrid;
			}
		}
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects( )
		{
			// The import procedure is named after the ImportCSV report type, and the preview
			// procedure uses a fixed name.
			yield return ( new ImportExportProcedureGenerator( ImportFromCsv, ReportTypes.ImportCSV.ToString( ), this ) );
			yield return new ImportExportProcedureGenerator( ImportFromCsvPreview, "ImportFromCSVPreview", this );
			yield return ImportFromCsvPreviewPanelGenerator;
		}
		public override ReportTypes Id
		{
			get
			{
				return ReportTypes.ImportCSV;
			}
		}
		public override string GetObjectName( )
		{
			return ( gridNode.ImportFromCsvGeneratedObjectName );
		}
		public override string Position
		{
			get
			{
				return ( GlobalSettings.GetImportFromCsvStandardAction( gridNode.Model ).Layout );
			}
		}
		public override bool ShouldBeGenerated
		{
			get
			{
				// The import action is generated only when CSV import is turned on for the grid
				// and the grid also supports export.
				return ( ( ( gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported( ) ) ) );
			}
		}
		public override string ControlId
		{
			get
			{
				return "ImportFromCsvCtl";
			}
		}
		public override string EventId
		{
			get
			{
				return "ImportFromCsv";
			}
		}
		public override string Condition
		{
			get
			{
				return null;
			}
		}
		protected override IBaseReportHelper GetExportHelper( )
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
