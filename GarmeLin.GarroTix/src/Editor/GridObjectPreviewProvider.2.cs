/*
 * Supplies preview settings for grid object pattern instances. It returns fixed template names for
 * the variables and the web form, reads action group metadata from the instance element, and lists
 * the controls to hide.
 */
using Artech.Architecture.UI.Framework.CustomViews.Legacy;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;
using System.Collections.Generic;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    public class GridObjectPreviewProvider : GarroTixPreviewProvider
    {
        public GridObjectPreviewProvider(PatternInstanceElement e) : base(e) { }

        public override string GetVariablesDKT()
        {
            return "AllObjectVariables";
        }
        public override string GetWebFormDKT()
        {
            return "BaseGridObjectWebForm";
        }
        /// <summary>
        /// The value argument is not used; the metadata is always taken from the whole instance
        /// element.
        /// </summary>
        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return ExtractActionGroupMetadata(m_element);
        }

        /// <summary>
        /// Each filterAttribute matched whose visible property is false hides two controls: its
        /// variable and its attribute container. For the name Date, that gives &amp;Date and
        /// LanviRaTable_AttributeContainerDate.
        /// </summary>
        protected override List<string> GetInvisibleControlNames()
        {
            return
                m_element.SelectElements("//filterAttribute").Where(v=> !v.Attributes.GetPropertyValue<bool>("visible"))
                    .SelectMany(v=>new []{"&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name")}).ToList();
        }
    }
}
