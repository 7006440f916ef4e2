/*
 * Wraps a grid node in the CSV import base class and names the generated object after
 * ImportPreviewProcedureName rather than ImportProcedureName.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvPreviewObject(GridNode gridNode)
			: base(gridNode)
		{   
		}
		
		public override string GeneratedObjectName
		{
			get
			{
				return ImportPreviewProcedureName;
			}
		}
    }
}
