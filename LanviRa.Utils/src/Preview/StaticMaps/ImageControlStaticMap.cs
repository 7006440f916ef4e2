/*
 * Maps a control name and class name to a file. Duplicates are judged by FileName alone.
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.Preview.StaticMaps
{
    public class ImageControlStaticMap : FileStaticMap
    {
        [XmlAttribute("controlName")]
        public string ControlName;

        [XmlAttribute("className")]
        public string ClassName;
    }
}
