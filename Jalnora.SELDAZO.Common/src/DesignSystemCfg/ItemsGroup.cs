/*
 * A titled group of sizable items read from XML, with the title as an attribute and the items
 * under sizableItems.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class ItemsGroup
    {
        [XmlAttribute("title")]
        public string Title;

        [XmlArray("sizableItems")]
        [XmlArrayItem("sizableItem")]
        public List<SizableItem> SizableItems;

        public ItemsGroup()
        {
            SizableItems = new List<SizableItem>();
        }
    }
}
