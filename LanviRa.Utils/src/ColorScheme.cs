/*
 * Holds one named color scheme read from XML and turns it, on first access to Colors, into a full
 * list of colors with a version for each color variant. XmlSerializer fills Name, readHtmlColor
 * and readColors. The caller then sets ColorsDefinition, and Colors walks those definitions: it
 * takes the matching read color as an override or builds one from the definition's defaults,
 * resolves each default against other read colors, and fills in missing variants. The built list
 * is cached in m_Colors, so ColorsDefinition must be set before the first read of Colors,
 * HtmlColor, GetSchemeColor or Clone. SchemeColor lookups match variants and base colors through
 * Strings.EqualsIgnoreCase and fall back step by step to a default version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils.DesignSystemCfg;
using Newtonsoft.Json;
using System.Xml.Serialization;
using XmlAttributeAttribute = System.Xml.Serialization.XmlAttributeAttribute;
using Genexus.Design.Grammars;
using System.ComponentModel;
using LanviRa.Utils.Helpers;



namespace LanviRa.Utils
{
    /// <summary>
    /// Class for the json file that has colors definition.
    /// </summary>
    public class ColorScheme
    {
        /// <summary>
        /// Scheme name from the name attribute; it appears in error messages and is the ToString
        /// text.
        /// </summary>
        [XmlAttribute("name")]public string Name;
        
        /// <summary>
        /// Optional scheme-level color from the htmlColor attribute; when null, HtmlColor falls
        /// back to the first built color.
        /// </summary>
        [XmlAttribute("htmlColor")]
        [Browsable(false)]
        public string readHtmlColor;
        
        /// <summary>
        /// Colors as read from the colors/color elements. They serve as overrides matched by name
        /// to definitions, and as the colors that ColorDefaults refer to by ColorName.
        /// </summary>
        [XmlArray("colors")]
        [XmlArrayItem("color")]
        [Browsable(false)]
        public List<SchemeColor> readColors = new List<SchemeColor>();


        /// <summary>
        /// Cache of the built list. It is null until Colors is first read, and Clone sets it
        /// directly so a clone skips the build.
        /// </summary>
        [XmlIgnore]
        private List<SchemeColor> m_Colors;

        /// <summary>
        /// Decides which colors the scheme exposes and in what order; read colors whose names match
        /// no definition are left out of Colors.
        /// </summary>
        [XmlIgnore]
        public List<LanviRa.Utils.DesignSystemCfg.ThemeColor> ColorsDefinition { get; set; }
        [XmlIgnore]
        public string HtmlColor
        {
            get
            {
                // When readHtmlColor is null, reading Colors[0] here triggers the build of the
                // whole list.
                return readHtmlColor ?? Colors[0].HtmlColorString();
            }
        }
        [XmlIgnore]
        public List<SchemeColor> Colors
        {
            get
            {
                // The build runs once, so later reads return the cached list even if
                // ColorsDefinition or readColors change afterwards.
                if (m_Colors == null)
                {
                    //Compat: if html color is defined as a property, create one version for the light color variant (default)
                    foreach (SchemeColor schemeColor in readColors)
                    {
                        // A legacy htmlColor attribute becomes a light version unless a
                        // light/violet version already exists. The attribute value is then cleared
                        // so that HtmlColorString stops preferring it.
                        if (schemeColor.readHtmlColorString != null)
                        {
                            if(schemeColor.GetVariant(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, DesignSystemOptions.Definitions.BaseColor.DefaultValue)==null)
                                schemeColor.ColorVersions.Add(new SchemeColor.ColorVersion() { ColorVariant = DesignSystemOptions.Definitions.ColorVariantDefinition.Light, HtmlColor = schemeColor.readHtmlColorString });
                            schemeColor.readHtmlColorString = null;
                        }
                    }

                    m_Colors = new List<SchemeColor>();
                    // With no definitions the cached result stays empty.
                    if (ColorsDefinition != null)
                    {
                       foreach (LanviRa.Utils.DesignSystemCfg.ThemeColor colorDefinition in ColorsDefinition)
                        {
                            //Get the color that overrides the color definition, if any.
                            SchemeColor schemeColor = readColors.Find(x => Strings.EqualsIgnoreCase(x.Name, colorDefinition.Name));
                            // No read color overrides this definition, so one is built from clones
                            // of the definition's defaults; if it has none, an internal error is
                            // reported and it is skipped.
                            if (schemeColor == null)
                            {
                                if (colorDefinition.ColorDefaults == null || colorDefinition.ColorDefaults.Count<1)
                                {
                                    SELDAZOOutput.InternalError("Color '" + colorDefinition.Name + "' is not defined in color scheme '" + Name + "' and no defaults where specified.");
                                    continue;
                                }
                                schemeColor = new SchemeColor() { Name = colorDefinition.Name };
                                schemeColor.ColorDefaults = new List<LanviRa.Utils.DesignSystemCfg.ColorDefault>(colorDefinition.ColorDefaults.Select(x => x.Clone()));

                            }
                            // ColorDefaults is not serialized, so a read override has it only if
                            // other code set it; colors created just above always have it.
                            if(schemeColor.ColorDefaults!=null)
                            {
                                // Gives each ColorVariant option (light, then dark) a default.
                                // GetColorDefault with an empty base color accepts any base color
                                // and falls back to other entries; a still-missing one is cloned
                                // from the light/violet default and retargeted to the variant.
                                foreach (string variant in DesignSystemOptions.Definitions.ColorVariant.OptionValues)
                                {
                                    LanviRa.Utils.DesignSystemCfg.ColorDefault colorDefault = schemeColor.GetColorDefault(variant, string.Empty);
                                    if (colorDefault == null)
                                    {
                                        colorDefault = schemeColor.GetDefaultColorDefault()?.Clone();
                                        colorDefault.ColorVariant = variant;
                                        schemeColor.ColorDefaults.Add(colorDefault);
                                    }
                                }
                                foreach (LanviRa.Utils.DesignSystemCfg.ColorDefault colorDefault in schemeColor.ColorDefaults)
                                {
                                    // Example: a default {dark, violet, ColorName "Brand"} adds a
                                    // dark/violet version holding Brand's dark/violet html color,
                                    // or Brand's default html color if Brand has no such version.
                                    // Names absent from readColors are reported and skipped.
                                    SchemeColor refSchemeColor = readColors.Find(x => Strings.EqualsIgnoreCase(x.Name, colorDefault.ColorName));
                                    if (refSchemeColor == null)
                                    {
                                        SELDAZOOutput.InternalError("Color '" + colorDefault.ColorName + "' is not defined in color scheme '" + Name + "'. Referenced as a default color for '" + schemeColor.Name + "'.");
                                        continue;
                                    }
                                    schemeColor.ColorVersions.Add(new SchemeColor.ColorVersion() { ColorVariant = colorDefault.ColorVariant, BaseColor = colorDefault.BaseColor, HtmlColor = refSchemeColor.HtmlColorString(colorDefault.ColorVariant, colorDefault.BaseColor) });
                                }
                            }
                            // Runs after the defaults so that variants they did not cover are
                            // filled from the default version.
                            AddMissingVariants(schemeColor);
                            m_Colors.Add(schemeColor);
                        }
                      }
                   }
                return m_Colors;
            }
        }
        /// <summary>
        /// Searches the built Colors, so the first call triggers the build; returns null when no
        /// color has that name.
        /// </summary>
        public SchemeColor GetSchemeColor(string colorName)
        {
            return Colors.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.Name, colorName));
        }
        /// <summary>
        /// Null when the color is unknown or has no version for the variant; an empty base color
        /// matches any base color of that variant.
        /// </summary>
        public SchemeColor.ColorVersion GetSchemeColorVariant(string colorName, string variant, string baseColor)
        {
            SchemeColor schemeColor = GetSchemeColor(colorName);
            if (schemeColor == null)
                return null;
            return schemeColor.GetVariant(variant, baseColor);
        }
        /// <summary>
        /// Gives the color a version for every ColorVariant option. For example, a color with only
        /// a light version gets a dark copy of it, because GetDefaultVariant falls back to
        /// light/violet or to the first version.
        /// </summary>
        private void AddMissingVariants(SchemeColor schemeColor)
        {
            foreach (string variant in DesignSystemOptions.Definitions.ColorVariant.OptionValues)
            {
                SchemeColor.ColorVersion colorVariation = schemeColor.GetVariant(variant, string.Empty);
                //If a definition of the variation has not been found, we'll create it with the default color defined (normally light). 
                //Note that the defaults are creating when deserializing the file. There should not be a fixed values at that point.
                if (colorVariation == null)
                {
                    colorVariation = schemeColor.GetDefaultVariant()?.Clone();
                    colorVariation.ColorVariant = variant;
                    schemeColor.ColorVersions.Add(colorVariation);
                }
            }
        }
        /// <summary>
        /// Builds the source's Colors if needed and deep-copies them into the clone's cache. The
        /// clone shares the same readColors list object and gets no ColorsDefinition; it does not
        /// need one because its cache is already set.
        /// </summary>
        public ColorScheme Clone()
        {
            return new ColorScheme() { Name = Name, readColors = this.readColors, m_Colors  = new List<SchemeColor>(Colors.Select(x => x.Clone()))};
        }
        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>
    /// One named color with its versions per color variant and base color, plus the defaults it was
    /// derived from when built from a definition.
    /// </summary>
    public class SchemeColor 
    {

        [XmlAttribute("name")] public string Name;

        /// <summary>
        /// Legacy single html color from the htmlColor attribute; ColorScheme.Colors moves it into
        /// a light version and sets it to null.
        /// </summary>
        [XmlAttribute("htmlColor")]
        [Browsable(false)]
        public string readHtmlColorString;

        [Browsable(false)]
        public class ColorVersion
        {
            [XmlAttribute("color-variant")]public string ColorVariant;

            [XmlAttribute("base-color")]public string BaseColor;

            [XmlAttribute("htmlColor")]public string HtmlColor;

            /// <summary>
            /// A memberwise copy is independent here because every field is a string.
            /// </summary>
            public ColorVersion Clone()
            {
                return (ColorVersion)this.MemberwiseClone();
            }

            public override string ToString()
            {
                return this.ColorVariant + ":" + this.HtmlColor;

            }
        }

        /// <summary>
        /// Lookups return the first match in list order; ColorScheme.Colors and
        /// CreateDefaultVariant append to this list.
        /// </summary>
        [XmlArray("color-versions")]
        [XmlArrayItem("color-version")]
        public List<ColorVersion> ColorVersions = new List<ColorVersion>();

        /// <summary>
        /// Not serialized; each entry names another color whose html value is copied for one
        /// variant and base color.
        /// </summary>
        [XmlIgnore]
        public List<LanviRa.Utils.DesignSystemCfg.ColorDefault> ColorDefaults;
        public string HtmlColorString()
        {
            // CreateDefaultVariant may run inside GetDefaultVariant, so with an empty list this
            // call adds an empty light version.
            return readHtmlColorString ?? GetDefaultVariant()?.HtmlColor;
        }
        public string HtmlColorString(string variant, string baseColor)
        {
            // Tries the exact version first and then the default color, so the result does not
            // show whether the requested variant existed.
            return GetVariant(variant, baseColor)?.HtmlColor ?? this.HtmlColorString();
        }
        /// <summary>
        /// Makes three tries, each taking the first entry in list order: variant plus base color
        /// (any base color when baseColor is null or empty), then variant alone, then the first
        /// default of all. It returns null only when ColorDefaults is null or empty.
        /// </summary>
        public LanviRa.Utils.DesignSystemCfg.ColorDefault GetColorDefault(string variant, string baseColor)
        {
            LanviRa.Utils.DesignSystemCfg.ColorDefault color = ColorDefaults?.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.ColorVariant, variant) && (string.IsNullOrEmpty(baseColor) || Strings.EqualsIgnoreCase(x.BaseColor, baseColor)));
            if (color == null)
                color = ColorDefaults?.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.ColorVariant, variant));
            if (color==null)
                color = ColorDefaults?.FirstOrDefault();
            return color;
        }
        public LanviRa.Utils.DesignSystemCfg.ColorDefault GetDefaultColorDefault()
        {
            return  GetColorDefault(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, DesignSystemOptions.Definitions.BaseColor.DefaultValue) ?? ColorDefaults.First();
        }
        /// <summary>
        /// When both arguments are null, a version with neither field set is tried first. Otherwise
        /// the variant must match, and so must the base color unless baseColor is null or empty. A
        /// missing variant gives null, with no fallback.
        /// </summary>
        public ColorVersion GetVariant(string variant, string baseColor)
        {
            ColorVersion colorVersion = null;
            if (variant==null && baseColor==null)
            {
                colorVersion = ColorVersions.FirstOrDefault(x => x.ColorVariant==null && x.BaseColor==null);
            }
            if (colorVersion == null)
            {
                colorVersion = ColorVersions.FirstOrDefault(x => Strings.EqualsIgnoreCase(x.ColorVariant, variant) && (string.IsNullOrEmpty(baseColor) || Strings.EqualsIgnoreCase(x.BaseColor, baseColor)));
            }
            return colorVersion;
        }
        public ColorVersion GetDefaultVariant()
        {
            // Falls back from an unqualified version, to light/violet, to the first version, and
            // finally to a newly added light version, so the result is never null.
            return GetVariant(null, null) ?? GetVariant(DesignSystemOptions.Definitions.ColorVariantDefinition.Light, DesignSystemOptions.Definitions.BaseColor.DefaultValue) ?? ColorVersions.FirstOrDefault() ?? CreateDefaultVariant();
        }
        private ColorVersion CreateDefaultVariant()
        {
            ColorVersion defaultVersion = new ColorVersion() { ColorVariant = DesignSystemOptions.Definitions.ColorVariantDefinition.Light };
            ColorVersions.Add(defaultVersion);
            return defaultVersion;
        }

        public override string ToString()
        {
            return this.Name + ":" + this.HtmlColorString();

        }

        public SchemeColor Clone()
        {
            // Deep copy: versions and defaults go into new lists of clones, so changes to the
            // clone's lists do not reach this color.
            SchemeColor result = new SchemeColor() { Name = Name, readHtmlColorString = readHtmlColorString, ColorVersions = new List<ColorVersion>(ColorVersions.Select(x => x.Clone())) };
            if (ColorDefaults != null)
                result.ColorDefaults = new List<LanviRa.Utils.DesignSystemCfg.ColorDefault>(ColorDefaults.Select(x => x.Clone()));
            return result;
        }
    }
}
