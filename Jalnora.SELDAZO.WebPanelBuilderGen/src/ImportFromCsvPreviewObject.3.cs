/*
 * The CSV import preview procedure, which shares the same import settings and is named by
 * ImportPreviewProcedureName rather than the preview web panel name.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		public ImportFromCsvPreviewObject(GridNode gridNode) : base(gridNode)
		{ }

		#region ExportAbstractObject overrides

		public override string GeneratedObjectName
		{
			get
			{
				return ImportPreviewProcedureName;
			}
		}

		#endregion
	}
}
