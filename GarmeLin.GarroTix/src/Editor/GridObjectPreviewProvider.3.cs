/*
 * Preview provider for grid objects: it supplies the keys the base preview uses for variables and
 * the web form, takes action groups straight from the instance element, and hides the controls of
 * filter attributes that are not visible.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Metadata;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public override string GetVariablesDKT() => "AllObjectVariables";
		public override string GetWebFormDKT() => "BaseGridObjectWebForm";

		public GridObjectPreviewProvider(PatternInstanceElement e) : base(e) {}

		/// <summary>
		/// The value argument is ignored, so every call returns the groups of the whole element.
		/// </summary>
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value) =>
			ExtractActionGroupMetadata(m_element);

		/// <summary>
		/// Each hidden filter gives two names, so a filter named Status hides both &amp;Status and
		/// LanviRaTable_AttributeContainerStatus.
		/// </summary>
		protected override List<string> GetInvisibleControlNames() => m_element.SelectElements("//filterAttribute")
			.Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
			.SelectMany(v => new[]
			{$"&{v.Attributes.GetPropertyValue<string>("name")}", $"LanviRaTable_AttributeContainer{v.Attributes.GetPropertyValue<string>("name")}"}).ToList();
	}
}
