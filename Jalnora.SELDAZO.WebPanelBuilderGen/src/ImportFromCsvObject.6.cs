/*
 * The CSV import procedure for a grid, which shares all import settings and is named by
 * ImportProcedureName.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{	
		public ImportFromCsvObject(GridNode gridNode) : base(gridNode)
		{ }

		#region ExportAbstractObject overrides

		public override string GeneratedObjectName
		{
			get
			{
				return ImportProcedureName;
			}
		}
		#endregion
	}
}
