/*
 * Named color with its HTML color string, bound to XML attributes; ToString returns the name.
 */
namespace Jalnora.SELDAZO.Common {
	using System.Xml.Serialization;

	public class ColorDescription {

		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("htmlColor")]
		public string HtmlColorString;

		public override string ToString() {
			return string.Format("{0}", this.Name);
		}
	}
}
