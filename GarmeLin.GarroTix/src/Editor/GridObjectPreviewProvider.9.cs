/*
 * Supplies the preview for a grid object by overriding the base preview provider. It returns fixed
 * keys for the variables and the web form, and draws action groups from the element passed to the
 * constructor.
 */
#pragma warning disable CS8073 // The result of the expression is always the same since a value of this type is never equal to 'null'
#pragma warning disable 1591  // Publish public members with xml comments

#region Using Directives

using System.Collections.Generic;

using LanviRa.Utils.Preview;

#endregion

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(Jalnora.Packages.Patterns.Objects.PatternInstanceElement e) : base(e)
		{ }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetVariablesDKT() { return "AllObjectVariables"; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetWebFormDKT() { return "BaseGridObjectWebForm"; }

		/// <summary>
		/// Action groups come from the element held in m_element, read through the base class's
		/// static extractor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			return GarroTixPreviewProvider.ExtractActionGroupMetadata(this.m_element);
		}
	}
}
