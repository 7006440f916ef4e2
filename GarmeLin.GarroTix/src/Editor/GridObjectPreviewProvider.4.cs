using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Base;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Helpers;
using GarmeLin.GarroTix.Resources;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Preview provider for grid objects; it picks the variables and web form templates and lists
	/// the filter controls to hide.
	/// </summary>
	public class GridObjectPreviewProvider : GarroTixPreviewProvider
	{
		public GridObjectPreviewProvider(PatternInstanceElement e) : base(e)
		{
		}

		public override string GetVariablesDKT() =>
			"AllObjectVariables";

		public override string GetWebFormDKT() => "BaseGridObjectWebForm";

		/// <summary>
		/// The gridName argument is ignored, so every grid gets the action groups extracted from
		/// the whole element.
		/// </summary>
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string gridName) =>
			ExtractActionGroupMetadata(m_element);

		/// <summary>
		/// Every filterAttribute whose visible property is false hides two controls: the variable
		/// named with a leading ampersand and its LanviRaTable_AttributeContainer wrapper. A
		/// filter named Status yields "&amp;Status" and "LanviRaTable_AttributeContainerStatus".
		/// </summary>
		protected override List<string> GetInvisibleControlNames() =>
			m_element.SelectElements("//filterAttribute")
			         .Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
			         .SelectMany(v =>
				         new[]
				         {
					         $"&{v.Attributes.GetPropertyValue<string>("name")}",
					         $"LanviRaTable_AttributeContainer{v.Attributes.GetPropertyValue<string>("name")}"
				         })
			         .ToList();
	}
}
