/*
 * Sets up Excel export for a grid node. The constructor passes the model's export standard action
 * to the base class and builds an ExportToExcel report from the grid, an ExportObject and the
 * model. The report is exposed publicly and feeds the single procedure generator. Position reads
 * its layout from the same report, and the grid's Export flag and support check decide whether
 * generation happens.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToExcelGenerator : ImportExportGenerator
	{
		GridNode gridNode => (GridNode)iGrid;

		/// <summary>
		/// The private setter limits assignment to this class, and only the constructor assigns it,
		/// so GetGeneratedObjects and Position always see the same report.
		/// </summary>
		public Jalnora.SELDAZO.Common.Report.ExportToExcel ExportToExcel { get; private set; }

		public ExportToExcelGenerator(GridNode gridNode) :
			base(gridNode,
				Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetExportStandardAction(gridNode.Model))
		{
			ExportToExcel = new Jalnora.SELDAZO.Common.Report.ExportToExcel(
				gridNode,
				new ExportObject(gridNode),
				gridNode.Model);
		}

		/// <summary>
		/// Gets objects to generate
		/// </summary>
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			// The array has a single element, so exactly one generator is yielded, named
			// "ExportToExcel" by the enum's ToString.
			foreach (ReportTypes id in new ReportTypes[] { ReportTypes.ExportToExcel })
			{
				yield return new ImportExportProcedureGenerator(ExportToExcel, id.ToString(), this);
			}
		}

        public override ReportTypes Id
        {
            get
            {
                return ReportTypes.ExportToExcel;
            }
        }

		public override string Position
		{
			get
			{
				return ExportToExcel.ExportStandardAction.Layout;
			}
		}

		public override bool ShouldBeGenerated
		{
			get
			{
				// Generation needs both the grid's Export flag and a true IsExportSupported
				// result.
				return gridNode.Export && gridNode.IsExportSupported();
			}
		}

		public override string ControlId
		{
			get
			{
				return "ExportControl";
			}
		}

		public override string EventId
		{
			get
			{
				return "ExportEvent";
			}
		}

		public override string Condition
		{
			get
			{
				// Returns the grid's condition string as it is, with no conversion.
				return gridNode.ExportCondition;
			}
		}

		public override string GetObjectName()
		{
			return gridNode.GeneratedExportObjectName;
		}

		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
