/*
 * XML-serialized pair of an image name and a color name; ToString gives "name:color".
 */
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class ImageDescription
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("color")]
		public string ColorName;

		public override string ToString()
		{
			return Name + ":" + ColorName;
		}
	}
}
