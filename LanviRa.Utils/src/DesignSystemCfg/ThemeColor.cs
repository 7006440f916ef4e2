/*
 * XML model for theme colors. StyleColor holds the description attribute. ThemeColor is one named
 * color with a visibility flag and per-variant default entries. StyleColorGroup holds a list of
 * ThemeColors. The XmlInclude attributes let the serializer write and read either subtype where a
 * StyleColor is expected.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class ThemeColor : StyleColor
	{
		[XmlAttribute("name")]
		public string Name;
		[XmlAttribute("visible")]
		public bool Visible = true;
		[XmlArray("colorDefaults"), XmlArrayItem("colorDefault")]
		public List<ColorDefault> ColorDefaults;
		[XmlIgnore]
		public override string Description { get { return base.Description ?? this.Name; } }

		public override string ToString()
		{
			return Name + ":" + Description;
		}
	}

	public class ColorDefault
	{
		[XmlAttribute("color-version")]
		public string ColorVariant;
		[XmlAttribute("base-color")]
		public string BaseColor;
		[XmlAttribute("colorName")]
		public string ColorName;

		public ColorDefault Clone()
		{
			// A memberwise copy is fully independent here, because all three fields are strings.
			return (ColorDefault)this.MemberwiseClone();
		}
		public override string ToString()
		{
			return ColorVariant + ":" + ColorName;
		}
	}

	public class StyleColorGroup : StyleColor
	{
		[XmlArray("colors"), XmlArrayItem("color")]
		public List<ThemeColor> Colors = new List<ThemeColor>();

		[XmlIgnore]
		public override string Description
		{
			get
			{
				// Returns the fixed placeholder text when the XML has no description.
				return base.Description ?? "No description set";
			}
		}
	}

	[XmlInclude(typeof(ThemeColor))]
	[XmlInclude(typeof(StyleColorGroup))]
	public abstract class StyleColor
	{
		[XmlAttribute("description"), System.ComponentModel.Browsable(false)]
		public string readDescription;

		[XmlIgnore]
		public virtual string Description { get { return readDescription; } }
	}
}
