using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Import preview object helper
	/// </summary>
	public class ImportFromCsvPreviewObject : ImportFromCsvAbstractObject
	{
		/// <summary>
		/// Shares the parent's columns, layout and enablement with the import procedure, so both
		/// objects are generated or skipped together.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImportFromCsvPreviewObject(GridNode gridNode): base(gridNode) {}

		/// <summary>
		/// Returns the value configured in the ImportPreviewProcedureName property of this object
		/// </summary>
		public override string GeneratedObjectName => ImportPreviewProcedureName;
	}
}
