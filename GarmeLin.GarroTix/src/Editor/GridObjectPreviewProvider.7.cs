using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// The purpose of this class is to build an artificial Grid object (a web panel) on the fly
    /// based on the information in the pattern instance.
    /// </summary>
    public class GridObjectPreviewProvider : GarroTixPreviewProvider
    {
        public GridObjectPreviewProvider(PatternInstanceElement e) : base(e)
        {
        }

        public override string GetVariablesDKT()
        {
            // Names the template used to generate the preview's variables.
            return "AllObjectVariables";
        }

        public override string GetWebFormDKT()
        {
            return "BaseGridObjectWebForm";
        }

        protected override IEnumerable<LanviRa.Utils.Preview.ActionGroupPreviewMetadata> GetActionGroupsForGrid(
            string value)
        {
            // The value argument is not used; action groups always come from the whole pattern
            // instance element.
            return ExtractActionGroupMetadata(m_element);
        }

        protected override List<string> GetInvisibleControlNames()
        {
            // Every filterAttribute whose "visible" property is false contributes two names: the
            // variable control "&" plus the filter name, and its container
            // "LanviRaTable_AttributeContainer" plus the same name. For a filter named CustomerId
            // both &CustomerId and LanviRaTable_AttributeContainerCustomerId are hidden in the
            // preview.
            return
                (from filter in m_element.SelectElements("//filterAttribute")
                    where
                        !((PropertiesObject) filter.Attributes).GetPropertyValue<bool>(
                            "visible")
                    from value in
                    new[]
                    {
                        "&" +
                        ((PropertiesObject) filter.Attributes).GetPropertyValue<string>(
                            "name"),
                        $"LanviRaTable_AttributeContainer" +
                        ((PropertiesObject) filter.Attributes).GetPropertyValue<string>(
                            "name")
                    }
                    select value).ToList();
        }
    }
}
