/*
 * Describes the Excel export action of a grid for code generation. The constructor builds one
 * ExportToExcel model for the grid, and the properties then read from it, from the grid node or
 * from fixed ids. GetGeneratedObjects returns a single procedure generator built from that model,
 * tagged with the Excel report type.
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
	public class ExportToExcelGenerator : ImportExportGenerator
	{
		/// <summary>
		/// The base stores the grid as iGrid; this cast assumes it always holds a GridNode.
		/// </summary>
		private GridNode gridNode
		{
			get { return (GridNode)iGrid; }
		}

		public ExportToExcel ExportToExcel { get; }

		public ExportToExcelGenerator(GridNode gridNode)
			: base(gridNode, GlobalSettings.ExportStandardAction)
		{
			// Built once here, so Position and the generated procedure share the same export
			// model.
			ExportToExcel = new ExportToExcel(gridNode, new ExportObject(gridNode), gridNode.Model);
		}

		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			yield return new ImportExportProcedureGenerator(ExportToExcel, ReportTypes.Excel.ToString(), this);
		}

		public override ReportTypes Id
		{
			get { return ReportTypes.Excel; }
		}

		public override string Position
		{
			get { return ExportToExcel.ExportStandardAction.Layout; }
		}

		/// <summary>
		/// Export must be switched on and the grid must support export; either alone is not enough.
		/// </summary>
		public override bool ShouldBeGenerated
		{
			get
			{
				return gridNode.Export && gridNode.IsExportSupported();
			}
		}
		
		public override string ControlId
		{
			get { return "ExportControl"; }
		}

		public override string EventId
		{
			get { return "ExportEvent"; }
		}

		public override string Condition
		{
			get { return gridNode.ExportCondition; }
		}

		public override string GetObjectName()
		{
			return gridNode.GeneratedExportObjectName;
		}

		/// <summary>
		/// The export helper comes from the collection processing object.
		/// </summary>
		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}

	}
}
