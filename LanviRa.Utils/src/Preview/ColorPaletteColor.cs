/*
 * Holds one named palette color as XML attributes, with alpha kept as an uppercase hex string only
 * when it is not fully opaque.
 */
namespace LanviRa.Utils.Preview
{
    public class ColorPaletteColor
    {
        [System.Xml.Serialization.XmlAttribute("colorName")]
        public string Name;
        [System.Xml.Serialization.XmlAttribute("htmlColor")]
        public string HtmlColorString;
        [System.Xml.Serialization.XmlAttribute("alpha")]
        public string Alpha;

        public void SetAlpha(byte alpha)
        {
            // An alpha of 255 leaves Alpha unchanged, possibly null; 128 becomes "80".
            if (alpha != 255)
            {
                Alpha = alpha.ToString("X");
            }
        }

        public override string ToString()
        {
            return this.Name + ":" + this.HtmlColorString + "-" + this.Alpha;
        }
    }
}
