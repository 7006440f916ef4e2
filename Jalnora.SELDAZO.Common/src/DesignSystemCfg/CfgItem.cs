/*
 * Pairs a CSS class name with a sizable item type, both read from XML attributes, and maps that
 * type to a matching CfgProperty object. The property is built lazily on first access and then
 * cached on the item. IsInList finds an entry with the same class name and type in a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class CfgItem
    {
        [XmlAttribute("className")]
        public string ClassName;
        [XmlAttribute("type")]
        public SizableItemTypes Type;

        public override string ToString()
        {
            return string.Format("{0}-{1}", ClassName, Type);
        }

        CfgProperty m_cfgProperty;

        public CfgProperty CfgProperty
        {
            get
            {
                if (m_cfgProperty == null)
                    m_cfgProperty = CfgItem.GetCfgProperty(Type);
                return m_cfgProperty;
            }
        }

        public static CfgProperty GetCfgProperty(SizableItemTypes type)
        {
            switch (type)
            {
                case SizableItemTypes.PaddingVertical:
                    return new PaddingVerticalCfgProperty();
                case SizableItemTypes.MarginTop:
                    return new MarginTopCfgProperty();
                case SizableItemTypes.MarginBottom:
                    return new MarginBottomCfgProperty();
                case SizableItemTypes.Height:
                    return new HeightCfgProperty();
                case SizableItemTypes.AlignVertical:
                    return new AlignVerticalCfgProperty();
                case SizableItemTypes.Font:
                    return new FontCfgProperty();
                case SizableItemTypes.FontFamily:
                    return new FontFamilyCfgProperty();
                case SizableItemTypes.FontSize:
                    return new FontSizeCfgProperty();
            }
            // Types without a case here produce no property, so callers must handle null.
            return null;
        }

        public bool IsInList(IList<CfgItem> list, out CfgItem item)
        {
            // Matches on class name and type only; with duplicates the first match wins, and item
            // is null when none match.
            item = list.FirstOrDefault(x => (x.ClassName == ClassName) && (x.Type == Type));
            return (item != null);
        }
    }
}
