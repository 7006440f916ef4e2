/*
 * Generates a grid's CSV export. The constructor builds an ExportToCsv report around an
 * ExportToCsvObject for the same node, passes it to the base with the standard export action, and
 * keeps a typed reference to it. The overrides supply the name, ids, position and condition.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvGenerator : CollectionProcessingGenerator
	{
		private ExportToCsv exportToCsv;

		private GridNode gridNode { get { return (GridNode)iGrid; } }
		private ExportToCsv exportToCsvReport { get { return exportToCsv; } }

		public ExportToCsvGenerator(GridNode gridNode) : base(gridNode, GlobalSettings.ExportCsvStandardAction, new ExportToCsv(gridNode, new ExportToCsvObject(gridNode), gridNode.Model))
		{
			// Casts CollectionProcessingObject back to ExportToCsv; this throws
			// InvalidCastException if it is not an ExportToCsv.
			exportToCsv = (ExportToCsv)(object)CollectionProcessingObject;
		}

		public override ReportTypes Id { get { return ReportTypes.ExportToCsv; } }

		public override string GetObjectName() { return gridNode.ExportToCsvGeneratedObjectName; }

		public override string Position { get { return exportToCsvReport.ExportAction.Layout; } }

		/// <summary>
		/// Both the node's flag and IsExportSupported must hold.
		/// </summary>
		public override bool ShouldBeGenerated { get { return gridNode.ExportToCsv && gridNode.IsExportSupported(); } }

		public override string ControlId { get { return "ExportToCsvControl"; } }

		public override string EventId { get { return "ExportToCsvEvent"; } }

		/// <summary>
		/// This is null when no condition is set.
		/// </summary>
		public override string Condition { get { return gridNode.ExportToCsvCondition == null ? null : gridNode.ExportToCsvCondition.StrCode; } }

		protected override IBaseReportHelper GetExportHelper() { return CollectionProcessingObject.BaseReportHelper; }
	}
}
