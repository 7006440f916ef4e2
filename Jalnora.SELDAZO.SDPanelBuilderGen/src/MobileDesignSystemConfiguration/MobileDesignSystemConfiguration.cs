/*
 * Holds the mobile design system options, persisted as an XML string. MobileDSCOptionsConverter
 * serializes MobileDSCOptions with XmlSerializer and reads and writes string, KMString and
 * StringStorage values. Loading a preset copies its theme, menu and color scheme names, then
 * rebuilds the selected colors from the schemes returned for that theme. The app icon is kept
 * either as an image path or as an image reference, and setting one clears the other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Color = System.Drawing.Color;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration
{
    public class ColorDefinition
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("description")]
        public string Description;
    }

    public class ColorScheme
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("hexColor")]
        public string HexColor;
    }

    public class ImageDefinition
    {
        [XmlAttribute("name")]
        public string Name;
        [XmlAttribute("color")]

        public string color;
    }

    [XmlRoot("MobileDSCOptions")]
    [TypeConverter(typeof(MobileDSCOptionsConverter))]
    public class MobileDSCOptions
    {
        [XmlAttribute("PresetName")]
        public string PresetName;
        [XmlAttribute("ThemeName")]
        public string ThemeName;
        [XmlAttribute("MenuObjectName")]
        public string MenuObjectName;

        [XmlAttribute("ColorSchemeName")]
        public string ColorSchemeName { get; set; }

        [XmlArray("SelectedColors")]
        [XmlArrayItem("SelectedColor")]
        public List<ColorValue> SelectedColors;

        [XmlAttribute("MainObjectName")]
        public string MainObjectName;
        [XmlAttribute("MainObjectDescription")]
        public string MainObjectDescription;
        /// <summary>
        /// Setting the path clears AppIconMenuObject, and setting AppIconMenuObject clears the
        /// path, so at most one of the two is non-null after any setter call.
        /// </summary>
        [XmlAttribute("AppIconMenuImagePath")]
        public string AppIconMenuImagePath
        {
            get { return m_AppIconMenuImagePath; }
            set
            {
                m_AppIconMenuObject = null;
                m_AppIconMenuImagePath = value;
            }
        }
        [XmlIgnore]
        public LocalizableImageReference AppIconMenuObject
        {
            get { return m_AppIconMenuObject; }
            set
            {
                m_AppIconMenuImagePath = null;
                m_AppIconMenuObject = value;
            }
        }
        /// <summary>
        /// Persists AppIconMenuObject as its KeyString. A value that EntityKey.TryParse rejects
        /// leaves both icon fields unchanged. A parsed key goes through the AppIconMenuObject
        /// setter and so clears the path.
        /// </summary>
        [XmlAttribute("AppIAppIconMenuObjectconMenuImagePath")]
        public string AppIconMenuObjectAttribute
        {
            get { return AppIconMenuObject?.KeyString; }
            set
            {
                EntityKey Ekey;
                if (EntityKey.TryParse(value, out Ekey))
                {
                    AppIconMenuObject = new LocalizableImageReference(Ekey);
                }
            }
        }


        [XmlAttribute("ImportGAMObjects")]
        public bool ImportGAMObjects;
        /// <summary>
        /// Has no XmlAttribute, so as a public field it is serialized as a child element rather
        /// than an attribute.
        /// </summary>
        public bool OverwriteMainProgram;

        private string m_AppIconMenuImagePath;
        private LocalizableImageReference m_AppIconMenuObject;



        public void LoadFromPreset(Preset p)
        {
            // Nothing is copied when the preset's name equals PresetName, so loading the same
            // preset again keeps SelectedColors as they are. ThemeName and ColorSchemeName are
            // assigned before SetColorsFromScheme because that call reads them.
            if (p.Name != PresetName)
            {
                PresetName = p.Name;
                ThemeName = p.ThemeName;
                MenuObjectName = p.MenuObjectName;
                ColorSchemeName = p.ColorSchemeName;
                SetColorsFromScheme();
            }
        }

        public void SetColorsFromScheme()
        {
            // Replaces SelectedColors with a new list built from the scheme whose name equals
            // ColorSchemeName among those returned for ThemeName. Each color becomes a ColorValue
            // holding its name and HtmlColorString text. ColorSchemeName is expected to match one
            // of those schemes.
            SelectedColors = MobileDSCController.GetColorSchemes(ThemeName).FirstOrDefault(sc => sc.Name == ColorSchemeName)
                .Colors.Select(c => new ColorValue { Name = c.Name, Value = c.HtmlColorString() }).ToList();
        }
    }

    /// <summary>
    /// No XML attributes are declared on these fields, so XmlSerializer writes Name and Value as
    /// child elements of each SelectedColor.
    /// </summary>
    public class ColorValue
    {
        public string Name;
        public string Value;
    }

    public class MobileDSCOptionsConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            // Null or whitespace-only input yields null, and so does a value of any type other
            // than string, KMString or StringStorage. Otherwise the trimmed text of ToString is
            // deserialized.
            if (value == null || value.ToString().Trim() == "")
                return null;

            MobileDSCOptions val = null;

            if (value.GetType() == typeof(string) || value.GetType() == typeof(KMString) || value.GetType() == typeof(StringStorage))
            {
                if (!string.IsNullOrEmpty(value.ToString()))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MobileDSCOptions));

                    using (StringReader stringReader = new StringReader(value.ToString().Trim()))
                    {
                        val = serializer.Deserialize(stringReader) as MobileDSCOptions;
                    }
                }
            }

            return val;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // Serializes the options once and wraps the XML text in the requested destination
            // type. A value that is not MobileDSCOptions, or any other destination type, returns
            // null.
            if (destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage))
            {
                if (value is MobileDSCOptions)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(MobileDSCOptions));
                    StringWriter stringWriter = new StringWriter();
                    serializer.Serialize(stringWriter, value);

                    if (destinationType == typeof(string))
                        return stringWriter.GetStringBuilder().ToString();
                    else if (destinationType == typeof(KMString))
                        return new KMString(stringWriter.GetStringBuilder().ToString());
                    else if (destinationType == typeof(StringStorage))
                        return new StringStorage(stringWriter.GetStringBuilder().ToString());
                }
            }

            return null;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || sourceType == typeof(KMString) || sourceType == typeof(StringStorage);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || destinationType == typeof(KMString) || destinationType == typeof(StringStorage);
        }
    }
}
