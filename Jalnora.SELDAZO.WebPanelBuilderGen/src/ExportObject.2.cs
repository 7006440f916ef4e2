/*
 * Two ExportObject subclasses map a grid node's CSV export and CSV import settings. Each reads its
 * generated object name, generation flag and layout procedure from the node held by the base class
 * on every access.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ExportToCsvObject : ExportObject
	{
		public ExportToCsvObject(GridNode gridNode) : base(gridNode) { }

		public override string GeneratedObjectName { get { return _gridNode.ExportToCsvGeneratedObjectName; } }

		/// <summary>
		/// This checks only the node's ExportToCsv flag; ExportToCsvGenerator also requires
		/// IsExportSupported.
		/// </summary>
		public override bool ShouldBeGenerated { get { return _gridNode.ExportToCsv; } }

		public override Procedure LayoutProcedure { get { return _gridNode.ExportToCsvLayoutProcedure; } }
	}
}

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvObject : ExportObject
	{
		public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }

		public override string GeneratedObjectName { get { return _gridNode.ImportFromCsvGeneratedObjectName; } }

		public override bool ShouldBeGenerated { get { return _gridNode.ImportFromCsvEnabled; } }

		public override Procedure LayoutProcedure { get { return _gridNode.ImportFromCsvLayoutProcedure; } }
	}
}
