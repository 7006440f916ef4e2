/*
 * Sets up CSV export for a grid node. The constructor passes the model's CSV standard action to
 * the base class and builds an ExportToCsv report from the grid, an ExportToCsvObject and the
 * model. GetGeneratedObjects hands that report to a single procedure generator, and the grid's
 * flags decide whether any of it is generated.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvGenerator : ImportExportGenerator
	{
		/// <summary>
		/// Casts the base class's iGrid on every read, so it throws InvalidCastException if iGrid
		/// is not a GridNode.
		/// </summary>
		GridNode gridNode => (GridNode)iGrid;
		ExportToCsv exportToCsvReport { get; set; }

		public ExportToCsvGenerator(GridNode gridNode) :
			base(gridNode,
			GlobalSettings.GetExportCsvStandardAction(gridNode.Model))
		{
			this.exportToCsvReport = new ExportToCsv(
				gridNode,
				new ExportToCsvObject(gridNode),
				gridNode.Model);
		}

		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			// The array holds one entry, so the loop yields exactly one
			// ImportExportProcedureGenerator, named by the enum's text, "ExportToCsv".
			foreach (ReportTypes id in new ReportTypes[] { ReportTypes.ExportToCsv })
			{
				yield return new ImportExportProcedureGenerator(this.exportToCsvReport, id.ToString(), this);
			}
		}

		public override ReportTypes Id => ReportTypes.ExportToCsv;
		public override string GetObjectName() => gridNode.ExportToCsvGeneratedObjectName;

		/// <summary>
		/// Reads the layout from the report's export action, which comes from the object built in
		/// the constructor.
		/// </summary>
		public override string Position => this.exportToCsvReport.ExportAction.Layout;

		public override bool ShouldBeGenerated
		{
			get
			{
				// Both the grid's CSV flag and its export-support check must be true; if either is
				// false, nothing is generated.
				return gridNode.ExportToCsv && gridNode.IsExportSupported();
			}
		}

		public override string ControlId
		{
			get
			{
				return "ExportToCsvControl";
			}
		}

		public override string EventId
		{
			get
			{
				return "ExportToCsvEvent";
			}
		}

		public override string Condition
		{
            get
            {
                // The null-conditional returns null instead of throwing when the grid has no CSV
                // condition.
                return gridNode.ExportToCsvCondition?.StrCode;
            }
		}

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
