/*
 * Supplies grid-specific settings to the shared GarroTix preview provider. The two overrides
 * return fixed key strings for the variables and the web form. The grid's action-group metadata is
 * extracted from m_element, the element field held by the base class.
 */
using System.Collections.Generic;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public GridObjectPreviewProvider(PatternInstanceElement e) : base(e)
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT() => "AllObjectVariables";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT() => "BaseGridObjectWebForm";

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			return ExtractActionGroupMetadata(m_element);
		}
	}
}
