/*
 * Describes one importable theme or design system read from Resources.xml: its name, version,
 * package path, preview, styles to remove, kind and family text. Definitions constructs it and
 * then calls LoadConvertions with the same XML node. VersionConvertions stays null until that
 * call, and also when the node has no Convertions child. The Xpz object is created on first access
 * from the path under the packages folder, then cached. UX resolves the family from the
 * DesignSystemFamily text, then from the name, then falls back to the first enum value.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.DesignSystemCfg;

namespace LanviRa.Utils.ThemesManagement
{
    public class ThemeToImport
    {
        /// <summary>
        /// These element names are used both by the serializer attributes and by the
        /// SelectSingleNode in LoadConvertions, so the two must stay in agreement.
        /// </summary>
        const string ConvertionsId = "Convertions";
        const string ConvertionId = "Convertion";

        public ThemeToImport(string styleName, Version version, string xpzLocation, string previewPath, IEnumerable<string> stylesToRemove, StyleTypes styleType, string designSystemFamily)
        {
            StyleName = styleName;
            Version = version;
            XpzLocation = xpzLocation;
            PreviewPath = previewPath;
            StylesToRemove = stylesToRemove;
            StyleType = styleType;
            DesignSystemFamily = designSystemFamily;
        }
        public string StyleName { get; private set; }
        public StyleTypes StyleType { get; private set; }
        public Version Version { get; private set; }
        public string XpzLocation { get; private set; }
        public string DesignSystemFamily { get; private set; }

        ImportExport.Xpz m_xpz;
        /// <summary>
        /// Resolved under the LanviRa folder of the packages path; XpzLocation is expected to be
        /// relative to it.
        /// </summary>
        public string XpzFullPath { get { return PathHelper.PackagesPath + "\\LanviRa\\" + XpzLocation; } }
        public KBObject StyleKBObject(KBModel model)
        {
            return StyleObject.GetKBObject(model, StyleName);
        }

        /// <summary>
        /// Any style type other than Theme maps to the design system class.
        /// </summary>
        public Guid StyleClass
        {
            get
            {
                if (StyleType != StyleTypes.Theme)
                {
                    return ObjClass.DesignSystem;
                }
                else
                {
                    return ObjClass.Theme;
                }
            }
        }

        public ImportExport.Xpz Xpz
        {
            get
            {
                if (m_xpz == null)
                {
                    m_xpz = new ImportExport.Xpz(XpzFullPath);
                }
                return m_xpz;
            }
        }
        public string PreviewPath { get; private set; }
        public IEnumerable<string> StylesToRemove { get; private set; }

        public string DefaultMasterPageName
        {
            get
            {
                // Falls back to FlatTheme's MasterPageName when this theme is unknown or has a
                // null default master page name. If FlatTheme is not found either, the second
                // lookup throws.
                return DesignSystemCfg.DesignSystemCfg.GetTheme(StyleName)?.ActualDefaultMasterPageName ?? (DesignSystemCfg.DesignSystemCfg.GetTheme(Constants.DefaultThemes.FlatTheme).MasterPageName);
            }
        }
        #region Styles Version Convertions

        /// <summary>
        /// Serialized shape: a Convertions element holding Convertion children, each with
        /// fromVersion, toVersion and file attributes.
        /// </summary>
        [XmlRoot(ConvertionsId)]
        public class Convertions
        {
            public Convertions()
            {
                // Items starts empty, so a Convertions element with no children gives an empty
                // list rather than null.
                this.Items = new List<Convertion>();
            }

            [XmlElement(ConvertionId)]
            public List<Convertion> Items { get; set; }

            public class Convertion
            {
                [XmlAttribute("fromVersion")] public string FromVersionString;
                [XmlAttribute("toVersion")] public string ToVersionString;
                [XmlAttribute("file")] public string FileName;

                [XmlIgnore]
                public Version FromVersion
                {
                    // Parsed on every get. A missing fromVersion leaves the string null, and the
                    // Version constructor then throws.
                    get { return new Version(FromVersionString); }
                }

                [XmlIgnore]
                public Version ToVersion
                {
                    get { return new Version(ToVersionString); }
                }
            }

        }

        public Convertions VersionConvertions { get; private set; }

        public void LoadConvertions(XmlNode themeNode)
        {
            // Without a Convertions child, the ?. yields null and LoadFromString returns null, so
            // VersionConvertions is null rather than an empty list.
            VersionConvertions = LanviRa.Utils.XmlUtils.LoadFromString<Convertions>(themeNode.SelectSingleNode(ConvertionsId)?.OuterXml);
        }

        #endregion

        public PropertiesDefinition.DesignSystemFamily UX
        {
            get
            {
                // Case-insensitive parse. An empty DesignSystemFamily fails here, while a numeric
                // string parses to that value even if no member is declared for it.
                if (Enum.TryParse(DesignSystemFamily, true, out PropertiesDefinition.DesignSystemFamily result))
                {
                    return result;
                }

                if (Enum.TryParse(StyleName, true, out result))
                {
                    return result;
                }
                else
                {
                    // Prefix match in Enum.GetValues order, and the first hit wins: if a member X
                    // exists, a StyleName such as "x_Modern" returns X.
                    foreach (PropertiesDefinition.DesignSystemFamily item in Enum.GetValues(typeof(PropertiesDefinition.DesignSystemFamily)))
                    {
                        if (StyleName.StartsWith(item.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            return item;
                        }
                    }

                    // Last resort is the first value in Enum.GetValues order, which sorts by
                    // underlying value.
                    return (PropertiesDefinition.DesignSystemFamily)Enum.GetValues(typeof(PropertiesDefinition.DesignSystemFamily)).GetValue(0);
                }
            }
        }
    }
}
