/*
 * An XML-mapped set of web layouts with optional names for grid and non-grid samples. The grid
 * sample falls back to the first layout. Lookups by name are exact, except GetWebLayout, which
 * ignores case.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class WebLayoutSet
    {
        [XmlAttribute("description")]
        public string Description;
        [XmlAttribute("gridSample")]
        public string GridSampleObjectName;
        [XmlAttribute("nonGridSample")]
        public string NonGridSampleObjectName;
        [XmlArray("webLayouts"), XmlArrayItem("webLayout")]
        public List<WebLayout> WebLayouts = new List<WebLayout>();

        [XmlIgnore]
        public string ActualGridSampleObjectName
        {
            get
            {
                // With no GridSampleObjectName and an empty WebLayouts list, this indexer throws
                // an ArgumentOutOfRangeException.
                return this.GridSampleObjectName ?? this.WebLayouts[0].Name;
            }
        }
        public WebLayout GridSampleLayout
        {
            get
            {
                // Matches case-sensitively, so a name differing only in case returns null.
                return WebLayouts.FirstOrDefault(x => x.Name == ActualGridSampleObjectName);
            }
        }
        public WebLayout NonGridSampleLayout
        {
            get
            {
                // Unlike the grid sample, there is no fallback: an unset name means no layout.
                if (this.NonGridSampleObjectName == null)
                    return null;
                return WebLayouts.FirstOrDefault(x => x.Name == NonGridSampleObjectName);
            }
        }

        /// <summary>
        /// Returns a WebPanel object representing the layout or NULL.
        /// </summary>
        public WebPanel GetLayoutObject(KBModel model, WebLayout webLayout)
        {
            // WebLayout.Get may create the panel from the Xpz when it is missing. A null result is
            // logged as a warning and still returned to the caller.
            var layout = webLayout.Get(model);

            if (layout == null)
            {
                SELDAZOOutput.Warning("Web Layout '" + webLayout.Name + "' referenced by '" + DesignSystemCfg.DesignSystemCfgXmlName + "' does not exist.");
            }

            return layout;
        }

        public WebLayout GetWebLayout(string name)
        {
            // Compares names ignoring case and returns the first match, or null.
            return this.WebLayouts.FirstOrDefault(x => string.Compare(x.Name, name, ignoreCase: true) == 0);
        }

        public override string ToString()
        {
            return this.Description;
        }

    }
}
