/*
 * Describes one design-system config entry read from XML attributes, with its property object
 * built lazily from its type and helpers that find a matching entry in a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class CfgItem
	{
		[XmlAttribute("selectorType")]
		public CssSelectorTypes SelectorType;
		[XmlAttribute("className")]
		public string ClassName;
		[XmlAttribute("type")]
		public CfgPropertyTypes Type;
		CfgProperty m_cfgProperty;
		public CfgProperty CfgProperty
		{
			get
			{
				// Built on first read and then cached, so a later change to Type does not rebuild
				// it.
				if (m_cfgProperty == null)
				{
					m_cfgProperty = CfgProperty.Create(Type, null);
				}
				return m_cfgProperty;
			}
		}
		public override string ToString()
		{
			return $"{ClassName}-{Type}";
		}
		public bool IsInList(IList<SizableItem> list, out SizableItem item)
		{
			// Matches on SelectorId equal to ClassName and the same Type; the first match wins,
			// and item is null when none matches.
			item = list.FirstOrDefault(x => x.SelectorId == ClassName && x.Type == Type);
			return item != null;
		}
		public bool IsInList(IList<CfgItem> list, out CfgItem item)
		{
			// SelectorType is ignored, so entries differing only in selector type count as
			// matches.
			item = list.FirstOrDefault(x => x.ClassName == ClassName && x.Type == Type);
			return item != null;
		}
	}
}
