/*
 * Named color scheme whose colors serialize as a colors element of color items, with lookup by
 * color name and a deep copy.
 */
using System.Linq;

namespace Jalnora.SELDAZO.Common {
	using System.Collections.Generic;
	using System.Xml.Serialization;

	public class ColorSchemeDescription {
		public ColorSchemeDescription() {
			this.Colors = new List<ColorDescription>();
		}

		[XmlAttribute("name")]
		public string Name;

		[XmlArrayItem("color")]
		[XmlArray("colors")]
		public List<ColorDescription> Colors;

		public string GetHtmlColor(string colorName) {
			// Returns the first match, so with duplicate names later entries are never found; an
			// unknown name gives null.
			var color = this.Colors.FirstOrDefault(x => x.Name == colorName);
			if (color == null)
				return null;

			return color.HtmlColorString;
		}

		public ColorSchemeDescription Clone() {
			ColorSchemeDescription clon = new ColorSchemeDescription();
			clon.Name = this.Name;

			// New ColorDescription objects keep edits to the clone from reaching this scheme's
			// colors.
			foreach (var digest in this.Colors)
				clon.Colors.Add(new ColorDescription() { Name = digest.Name, HtmlColorString = digest.HtmlColorString });

			return clon;
		}

		public override string ToString() {
			return string.Format("{0}", this.Name);
		}
	}
}
