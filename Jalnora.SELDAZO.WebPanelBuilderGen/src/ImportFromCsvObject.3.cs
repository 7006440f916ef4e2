/*
 * Ties a grid node to the CSV import base class and reports the base's ImportProcedureName as the
 * generated object's name.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvObject(GridNode gridNode)
			: base(gridNode)
		{   
		}
		
		public override string GeneratedObjectName
		{
			get
			{
				return ImportProcedureName;
			}
		}
    }
}
