using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.Preview;
using Artech.Packages.Patterns.Custom;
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
            return "AllObjectVariables";
        }

        public override string GetWebFormDKT()
        {
            return "BaseGridObjectWebForm";
        }

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The grid value is ignored; action groups always come from the whole element.
            return ExtractActionGroupMetadata(m_element);
        }
        
        protected override List<string> GetInvisibleControlNames()
        {
            // Each invisible filter yields two control names, the "&"-prefixed variable and its
            // attribute container, so both are hidden in the preview. A filter named X gives "&X"
            // and "LanviRaTable_AttributeContainerX".
            return m_element.SelectElements("//filterAttribute")
                         .Where(v=>v.Attributes.GetPropertyValue<bool>("visible")==false)
                         .SelectMany(v=>new string[]{"&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name")}).ToList();
        }
    }
}
