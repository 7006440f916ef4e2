using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Editors.PatternPreview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Supplies grid object preview settings: fixed template names for the variables and the web
	/// form, action groups read from the instance element, and the controls to hide.
	/// </summary>
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(PatternInstanceElement e): base(e)
		{
		}
		public override string GetVariablesDKT()
		{
			return "AllObjectVariables";
		}
		public override string GetWebFormDKT()
		{
			return "BaseGridObjectWebForm";
		}
		/// <summary>
		/// The value argument is ignored.
		/// </summary>
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value) => ExtractActionGroupMetadata(m_element);

		protected override List<string> GetInvisibleControlNames()
		{
			// The // path searches the whole instance, not just direct children. A hidden filter
			// named X yields both &X and LanviRaTable_AttributeContainerX.
			return m_element.SelectElements("//filterAttribute")
				.Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v =>  new[] { "&" + v.Attributes.GetPropertyValue<string>("name"),
						  "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name") })
				.ToList();
		}
	}
}
