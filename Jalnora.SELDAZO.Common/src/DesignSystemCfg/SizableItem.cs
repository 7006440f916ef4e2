/*
 * An XML-configured entry with a title, class name, type, minimum size and synchronized classes.
 * Its CfgProperty comes from a CfgItem built lazily from the same class name and type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class SizableItem
    {
        [XmlAttribute("title")]
        public string Title;
        [XmlAttribute("className")]
        public string ClassName;
        [XmlAttribute("type")]
        public SizableItemTypes Type;
        [XmlAttribute("minSize")]
        public int MinSize;
        [XmlArray("synchedClasses")]
        [XmlArrayItem("synchedClass")]
        public List<SynchedClass> SynchedClasses;

        public SizableItem()
        {
            // The list starts empty rather than null, so code reading an entry without
            // synchedClasses can iterate it directly.
            SynchedClasses = new List<SynchedClass>();
        }

        public bool IsInList(IList<SizableItem> list, out SizableItem item)
        {
            // Same rule as CfgItem.IsInList: class name and type must both match.
            item = list.FirstOrDefault(x => (x.ClassName == ClassName) && (x.Type == Type));
            return (item != null);
        }

        private CfgItem m_CfgItem;
        private CfgItem CfgItem
        {
            get
            {
                // ClassName and Type are captured at first access; later changes to those fields
                // do not reach this CfgItem or its property.
                if (m_CfgItem == null)
                    m_CfgItem = new CfgItem { ClassName = ClassName, Type = Type }; ;
                return m_CfgItem;
            }
        }
        public CfgProperty CfgProperty
        {
            get
            {
                return CfgItem.CfgProperty;
            }
        }

        public override string ToString()
        {
            // For example, Title "Header", class "title" and type Height give
            // "Header:title-Height".
            return $"{Title}:{CfgItem}";
        }
    }
}
