/*
 * Theme static map entry that also records a color palette name. It is compared by type and
 * qualified name.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    public class ThemeStaticMap : ObjectStaticMap
    {
        [XmlAttribute()]
        public string ColorPalette;
    }
}
