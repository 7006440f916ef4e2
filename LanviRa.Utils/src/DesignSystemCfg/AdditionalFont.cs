/*
 * Carries one font name, serialized as the XML name attribute.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class AdditionalFont
    {
        [XmlAttribute("name")]
        public string Name;
    }
}
