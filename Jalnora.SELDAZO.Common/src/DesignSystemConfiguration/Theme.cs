/*
 * XML-serializable description of a design-system theme. It holds a name, sample image, UX name,
 * default colour scheme and lists of web layout sets, images and colour schemes. WebLayout ties a
 * layout entry to a WebPanel through RefToXpz, so fetching it returns the existing panel or
 * imports one from the XPZ. WebLayoutSet groups layouts under a description.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public class Theme
	{
		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("sampleImage")]
		public string SampleImageName;

		[XmlAttribute("UX")]
		public string UX;

		[XmlAttribute("defaultColorScheme")]
		public string DefaultColorSchemeName;

        [XmlArray("webLayoutSets")]
		[XmlArrayItem("webLayoutSet")]
		public List<WebLayoutSet> WebLayoutSets;

        [XmlArray("images")]
        [XmlArrayItem("image")]
		public List<ImageDescription> Images;

        [XmlArray("colorSchemes")]
		[XmlArrayItem("colorScheme")]
		public List<ColorSchemeDescription> ColorSchemes;

		[XmlIgnore]
		public string SampleImageFile
		{
			get
			{
				// The sample image lives under the tools directory's
				// DesignSystemConfigurationWizard folder.
				return Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", SampleImageName);
			}
		}

        [XmlIgnore]
        public DefaultUXConfiguration DefaultUX
        {
            get
            {
                DefaultUXConfiguration value = DefaultUXConfiguration.SELDAZOModern; 
                // UX is parsed first; when it isn't a member name, the theme Name is tried
                // instead.
                if (!Enum.TryParse(UX, out value))
                    Enum.TryParse(Name, out value);
                return value;
            }
        }

		public override string ToString()
		{
			return string.Format("{0}", Name);
		}

		/// <summary>
		/// Lists start empty so a theme deserialized without these elements never has null
		/// collections.
		/// </summary>
		public Theme()
		{
			Images = new List<ImageDescription>();
			WebLayoutSets = new List<WebLayoutSet>();
			ColorSchemes = new List<ColorSchemeDescription>();
		}
	}
   
    public class WebLayout : RefToXpz
	{
		/// <summary>
		/// Passing WebPanel's type GUID makes lookup and XPZ extraction target web panels.
		/// </summary>
		public WebLayout()
			: base(typeof(WebPanel).GUID)
		{
		}

		/// <summary>
		/// This hides the base Get rather than overriding it, so a call through a RefToXpz
		/// reference returns a plain KBObject. The as cast yields null when the found object isn't
		/// a WebPanel.
		/// </summary>
		public new WebPanel Get(KBModel model)
		{
			return base.Get(model) as WebPanel;
		}

		public override KBObject GetNew(KBModel model)
		{
			return new WebPanel(model);
		}
	}

	public class WebLayoutSet
	{
		[XmlAttribute("description")]
		public string Description;

		[XmlArray("webLayouts")]
		[XmlArrayItem("webLayout")]
		public List<WebLayout> WebLayouts;

		public override string ToString()
		{
			return Description;
		}
		public WebLayoutSet()
		{
			this.WebLayouts = new List<WebLayout>();
		}
	}
}
