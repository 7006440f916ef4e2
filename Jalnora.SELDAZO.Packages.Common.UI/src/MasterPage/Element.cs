/*
 * Describes one master page element read from XML, with attributes, a default enabled flag, an
 * allowed style and a list of controls. The first control is the root. An element is enabled only
 * when that root has Xml, and it is available for a style when it is also allowed in that style.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using LanviRa.Utils;
using LanviRa.Utils.Settings;
using System.Linq;

namespace Jalnora.SELDAZO.Packages.Common.UI.MasterPage
{
	public class Element
	{
		private List<Control> _controls;

		[XmlAttribute("id")]
		public string Id { get; set; }

		[XmlAttribute("text")]
		public string Text { get; set; }

		[XmlAttribute("enabled")]
		public bool EnabledByDefault { get; set; } = true;

		[XmlAttribute("allowedStyle")]
		public DesignSystemConfigurationWizard.AllowedStyles AllowedStyle { get; set; }


		[XmlIgnore]
		public Control RootControl => Controls.FirstOrDefault();

		public bool AllowedInStyle(StyleObject style)
		{
			// All matches every style; otherwise the value must equal the one GetAllowedStyle
			// derives from the given style.
			return AllowedStyle == DesignSystemConfigurationWizard.AllowedStyles.All || AllowedStyle == DesignSystemConfigurationWizard.GetAllowedStyle(style);
		}

		[XmlArray("controls")]
		[XmlArrayItem("control")]
		public List<Control> Controls
		{
			get
			{
				// Creates the list on first read, so RootControl gets an empty list rather than
				// null when the XML has no controls.
				if (_controls == null)
					_controls = new List<Control>();
				return _controls;
			}
			set
			{
				_controls = value;
			}
		}

		[XmlIgnore]
		public bool Enabled => RootControl?.Xml != null;


		[XmlIgnore]
		public CheckBox CheckBox;

		public bool Available(StyleObject style) => Enabled && AllowedInStyle(style);



		public override string ToString()
		{
			if (RootControl != null)
			{
				return RootControl.IdentifierAttribute +
							 "=" +
							 RootControl.Identifier;
			}
			else
			{
				// Without a root control, the type's default text is returned.
				string result = base.ToString();
				return result;
			}
		}
	}
}
