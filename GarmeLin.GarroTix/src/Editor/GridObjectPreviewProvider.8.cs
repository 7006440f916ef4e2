/*
 * Supplies the preview for a grid object pattern instance: fixed template names for the variables
 * and the web form, action groups taken from the element, and the controls to hide for filters
 * that are not visible.
 */
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.Preview;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(PatternInstanceElement e) : base(e)
		{
		}

		public override string GetVariablesDKT()
		{
			return @"AllObjectVariables";
		}

		public override string GetWebFormDKT()
		{
			return @"BaseGridObjectWebForm";
		}

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			return GarroTixPreviewProvider.ExtractActionGroupMetadata(m_element);
		}
		
		protected override List<string> GetInvisibleControlNames()
		{
			// Each filterAttribute anywhere below the element whose visible is false yields two
			// names; for example, Customer gives "&Customer" and
			// "LanviRaTable_AttributeContainerCustomer".
			return m_element
				.SelectElements("//filterAttribute")
				.Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v => new[] {
					"&" + v.Attributes.GetPropertyValue<string>("name"),
					"LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name")
				}).ToList();
		}
	}
}
