/*
 * Concrete CSV import object that generates the import procedure itself, taking its name from
 * ImportProcedureName.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvObject(GridNode gridNode) : base(gridNode) { }

		public override string GeneratedObjectName => ImportProcedureName;
	}
}
