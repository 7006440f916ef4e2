/*
 * Concrete CSV import object, whose generated name is the import procedure name; everything else
 * comes from the shared import base.
 */
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		#region Constructors

		public ImportFromCsvObject(GridNode gridNode)
			: base(gridNode)
		{

		}
		#endregion //Constructors

		#region Properties


		public override string GeneratedObjectName
		{
			get { return ImportProcedureName; }
		}

		#endregion // properties
	}
}
