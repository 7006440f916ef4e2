/*
 * A class name read from an XML name attribute; ToString shows an empty string when unset.
 */
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    public class SynchedClass
    {
        [XmlAttribute("name")]
        public string Name;

        public override string ToString()
        {
            return Name ?? "";
        }
    }
}
