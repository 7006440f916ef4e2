/*
 * Concrete CSV import object whose generated name is the grid's import procedure name, with
 * everything else inherited from the import base.
 */
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvObject(GridNode gridNode)
			: base(gridNode)
		{
		}

		public override string GeneratedObjectName => ImportProcedureName;
	}
}
