/*
 * Loads the design system configuration, a set of themes and images, from an XML metadata file in
 * the wizard template folder under the tools directory, and shares it as one instance. Instance
 * reads the file on first access and caches the result, so later edits to the file are not seen.
 * Xpz works the same way: it builds its object from the .xpz path in the same folder on first
 * access and then reuses it.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using static LanviRa.Utils.ImportExport;
using System.IO;
using Jalnora.SELDAZO.Common.DesignSystemConfiguration;

namespace Jalnora.SELDAZO.Common.DesignSystemCfg
{
    [XmlRoot("DesignSystemCfg")]
    public class DesignSystemCfg
    {
        [XmlArray("themes")]
        [XmlArrayItem("theme")]
        public List<Theme> Themes;

        [XmlArray("images")]
        [XmlArrayItem("image")]
        public List<Image> Images;

        [XmlIgnore]
        private static readonly string DesignSystemCfgXpzName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.xpz");

        [XmlIgnore]
        public static readonly string DesignSystemCfgXmlName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.metadata.xml");

        [XmlIgnore]
        public static Xpz Xpz
        {
            get
            {
                if (m_xpz == null)
                    m_xpz = new Xpz(DesignSystemCfgXpzName);
                return m_xpz;
            }
        }

        private static Xpz m_xpz;
        private static DesignSystemCfg m_designSystemCfg;

        public static DesignSystemCfg Instance
        {
            get
            {
                // A failed cast leaves the field null, so the next read of Instance loads the file
                // again.
                if (m_designSystemCfg is null)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DesignSystemCfg));
                    TextReader reader = null;
                    reader = new StreamReader(DesignSystemCfgXmlName);
                    try
                    {
                        m_designSystemCfg = xmlSerializer.Deserialize(reader) as DesignSystemCfg;
                    }
                    finally
                    {
                        if (reader != null)
                            ((IDisposable)reader).Dispose();
                    }
                }
                return m_designSystemCfg;
            }
        }

        public DesignSystemCfg()
        {
            // Starting with empty lists keeps Themes and Images non-null when the XML has no such
            // elements.
            this.Themes = new List<Theme>();
            this.Images = new List<Image>();
        }
    }
}
