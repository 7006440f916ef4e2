using System.Runtime.CompilerServices;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Generates the import procedure itself, named from the grid node's import procedure setting.
	/// </summary>
	public class ImportFromCsvObject : ImportFromCsvAbstractObject
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ImportFromCsvObject(GridNode gridNode): base(gridNode) {}

		/// <summary>
		/// Returns the value configured in the ImportProcedureName property of this object
		/// </summary>
		public override string GeneratedObjectName => ImportProcedureName;
	}
}
