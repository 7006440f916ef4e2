/*
 * Loads the design system configuration, a list of themes and images, from a fixed XML metadata
 * file under the tools directory. It also exposes an Xpz built from a .xpz file in the same
 * folder. Both are created on first access of their static properties and then cached in static
 * fields.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using static LanviRa.Utils.ImportExport;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	[XmlRoot("DesignSystemCfg")]
	public class DesignSystemCfg
	{
		[XmlIgnore]
		private static readonly string DesignSystemCfgXpzName = Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "DesignSystemCfg.xpz");

		[XmlIgnore]
		public static readonly string DesignSystemCfgXmlName = Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", "DesignSystemCfg.metadata.xml");

		[XmlIgnore]
		public static Xpz Xpz
		{
			get
			{
				// The Xpz is constructed only on the first read and the same object is returned
				// afterwards.
				if (DesignSystemCfg.m_xpz == null)
				{
					DesignSystemCfg.m_xpz = new Xpz(DesignSystemCfg.DesignSystemCfgXpzName);
				}

				return DesignSystemCfg.m_xpz;
			}
		}

		[XmlArray("themes"), XmlArrayItem("theme")]
		public List<Theme> Themes;

		[XmlArray("images"), XmlArrayItem("image")]
		public List<Image> Images;

		private static Xpz m_xpz = null;

		private static DesignSystemCfg m_designSystemCfg = null;

		public static DesignSystemCfg Instance
		{
			get
			{
				if (DesignSystemCfg.m_designSystemCfg == null)
				{
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(DesignSystemCfg));
					// If opening or deserializing the file throws, the cache stays null, so the
					// next access of Instance tries to read the file again.
					using (TextReader textReader = new StreamReader(DesignSystemCfgXmlName))
					{
						DesignSystemCfg.m_designSystemCfg = (xmlSerializer.Deserialize(textReader) as DesignSystemCfg);
					}
				}
				return DesignSystemCfg.m_designSystemCfg;
			}
		}

		/// <summary>
		/// A new instance starts with empty, non-null lists.
		/// </summary>
		public DesignSystemCfg()
		{
			this.Themes = new List<Theme>();
			this.Images = new List<Image>();
		}
	}
}
