/*
 * Titled, categorized list of sizable items that serializes to XML as attributes plus a
 * sizableItems element; the item list is hidden from property browsing, and ToString gives
 * "Category:Title".
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class ItemsGroup
	{
		[XmlAttribute("title")]
		public string Title;
		[XmlAttribute("category")]
		public ItemCategory Category;

		[XmlArray("sizableItems")]
		[XmlArrayItem("sizableItem")]
		[Browsable(false)]
		public List<SizableItem> SizableItems = new List<SizableItem>();

		public void AddItem(SizableItem item)
		{
			SizableItems.Add(item);
		}

		public override string ToString()
		{
			return string.Format("{0}:{1}", Category, Title);
		}
	}
}
