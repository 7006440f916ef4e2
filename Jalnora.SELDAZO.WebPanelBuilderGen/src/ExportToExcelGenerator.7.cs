/*
 * Generates the Excel export action for a grid node. The constructor builds an ExportToExcel model
 * from the grid, a new ExportObject and the grid's model. GetGeneratedObjects yields one procedure
 * generator built from that model. The overrides supply the base class with the report type,
 * layout position, control and event ids, condition and generated object name.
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
	public class ExportToExcelGenerator : ImportExportGenerator
	{
		/// <summary>
		/// Assigned only in the constructor and read through the ExportToExcel property.
		/// </summary>
		private ExportToExcel m_exportToExcel;

		private GridNode gridNode
		{
			// Casts the base class's iGrid back to GridNode, and throws if it holds another type.
			get { return (GridNode)iGrid; }
		}
		public ExportToExcel ExportToExcel { get { return m_exportToExcel; } }

		public ExportToExcelGenerator(GridNode gridNode)
			: base(gridNode, GlobalSettings.ExportStandardAction)
		{
			m_exportToExcel = new ExportToExcel(gridNode, new ExportObject(gridNode), gridNode.Model);
		}

		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			// Because this is an iterator, each enumeration creates a new procedure generator,
			// which is named after the ExportToExcel enum value.
			yield return new ImportExportProcedureGenerator(ExportToExcel, ReportTypes.ExportToExcel.ToString(), this);
		}

		public override ReportTypes Id { get { return ReportTypes.ExportToExcel; } }
		/// <summary>
		/// The layout comes from the standard action held by the export model.
		/// </summary>
		public override string Position { get { return ExportToExcel.ExportStandardAction.Layout; } }
		/// <summary>
		/// Export is generated only when the grid has export switched on and also reports export
		/// support.
		/// </summary>
		public override bool ShouldBeGenerated { get { return gridNode.Export && gridNode.IsExportSupported(); } }
		public override string ControlId { get { return "ExportControl"; } }
		public override string EventId { get { return "ExportEvent"; } }
		public override string Condition { get { return gridNode.ExportCondition; } }
		public override string GetObjectName() { return gridNode.GeneratedExportObjectName; }
		protected override IBaseReportHelper GetExportHelper() { return CollectionProcessingObject.BaseReportHelper; }
	}
}
