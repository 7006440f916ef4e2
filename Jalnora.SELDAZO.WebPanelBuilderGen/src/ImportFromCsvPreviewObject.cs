/*
 * Concrete CSV import preview object, named after the preview procedure; its enablement, layout
 * and printed columns all come from the shared import base.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{

	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		#region Constructors

		public ImportFromCsvPreviewObject(GridNode gridNode)
			: base(gridNode)
		{

		}
		#endregion //Constructors

		#region Properties

		public override string GeneratedObjectName
		{
			get { return ImportPreviewProcedureName; }
		}
		#endregion // properties

	}
}
