/*
 * Loads the design-system catalogue of themes, images and additional fonts from an XML metadata
 * file under the tools directory, and keeps it as a lazily created process-wide instance. On first
 * use, Instance deserializes the file and routes unknown elements and attributes through the
 * Deserialize_Unknown handlers. Those handlers also map older layouts of the wizard settings and
 * color maps onto the current types, and anything they reject is reported as a warning. After
 * loading, each color scheme is linked to its theme's actual colors. Xpz exposes the template
 * package in the same directory, also created on first use, and GetTheme and GetThemeIndex look
 * themes up by name, ignoring case.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using static LanviRa.Utils.ImportExport;
using Newtonsoft.Json;

namespace LanviRa.Utils.DesignSystemCfg
{
	[XmlRoot("DesignSystemCfg")]
	public class DesignSystemCfg
	{
		#region Resource files

		[XmlIgnore]
		private static readonly string DesignSystemCfgXpzName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.xml");

		[XmlIgnore]
		public static readonly string DesignSystemCfgXmlName = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "DesignSystemCfg.metadata.xml");

		[XmlIgnore]
		public static readonly string ThemeIconPath = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "Theme.ico");

		[XmlIgnore]
		public static readonly string EditIconPath = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "Edit.svg");

		[XmlIgnore]
		public static readonly string PreviousImageIconPath = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "PagePrevious.svg");

		[XmlIgnore]
		public static readonly string NextImageIconPath = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "PageNext.svg");

		[XmlIgnore]
		public static readonly string PreviewFrameImagePath = Path.Combine(Constants.ToolsDirectory, Constants.DscTemplatesDirectory, "PreviewFrameImage.svg");

		#endregion

		[XmlIgnore]
		public static Xpz Xpz
		{
			get
			{
				// Created from the template file path on first access and kept for the rest of the
				// process.
				if (m_xpz == null)
				{
					m_xpz = new Xpz(DesignSystemCfgXpzName);
				}
				return m_xpz;
			}
		}

		[XmlArray("themes")]
		[XmlArrayItem("theme")]
		public List<DscTheme> Themes = new List<DscTheme>();

		[XmlArray("images")]
		[XmlArrayItem("image")]
		public List<Image> Images = new List<Image>();

		[XmlArray("additionalFonts")]
		[XmlArrayItem("font")]
		public List<AdditionalFont> AdditionalFonts = new List<AdditionalFont>();

		private static Xpz m_xpz;
		private static DesignSystemCfg m_designSystemCfg = null;

		public static DesignSystemCfg Instance
		{
			get
			{
				if (m_designSystemCfg == null)
				{
					XmlSerializer serializer = new XmlSerializer(typeof(DesignSystemCfg));
					// The handlers must be attached before Deserialize runs, so that unrecognised
					// content is either mapped by the public Deserialize_ methods or reported
					// rather than silently skipped.
					serializer.UnknownAttribute += DesignSystemCfg_UnknownAttribute;
					serializer.UnknownElement += DesignSystemCfg_UnknownElement;
					using (TextReader f = new StreamReader(DesignSystemCfgXmlName))
					{
						m_designSystemCfg = serializer.Deserialize(f) as DesignSystemCfg;
					}

				    // Right after loading, each color scheme is given its theme's ActualColors as
				    // its ColorsDefinition.
				    foreach (var theme in m_designSystemCfg.Themes)
				        foreach (var colorScheme in theme.ColorSchemes)
				            colorScheme.ColorsDefinition = theme.ActualColors;
				}
				return m_designSystemCfg;
			}
		}

		/// <summary>
		/// Maps elements from an older serialized form onto the wizard settings. Item1 and Item2
		/// children become a master page property's name and value, though any element under such a
		/// property counts as handled. selectedThemeName sets both the actual and the selected
		/// theme name, and a Properties element under a master page item is accepted and skipped.
		/// It returns false so that the caller can warn.
		/// </summary>
		public static bool Deserialize_UnknownElement(XmlElementEventArgs xmlElement)
		{
			Settings.DesignSystemConfigurationWizard.MasterPagePropertyValue mpPropertyValue = xmlElement.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard.MasterPagePropertyValue;
			if (mpPropertyValue != null)
			{
				if (xmlElement.Element.Name == "Item1")
				{
					mpPropertyValue.PropertyName = xmlElement.Element.InnerText;
				}
				else if (xmlElement.Element.Name == "Item2")
				{
					mpPropertyValue.Value = xmlElement.Element.InnerText;
				}
				return true;
			}
			else
			{
				Settings.DesignSystemConfigurationWizard settings = xmlElement.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard;
				if (settings != null && xmlElement.Element.Name == "selectedThemeName")
				{
					settings.ActualThemeName = xmlElement.Element.InnerText;
					settings.SelectedThemeName = xmlElement.Element.InnerText;
					return true;
				}
				else
				{
					Settings.DesignSystemConfigurationWizard.MasterPageItemValue itemValue = xmlElement.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard.MasterPageItemValue;
					if (itemValue != null && xmlElement.Element.Name == "Properties")
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps attributes from older layouts onto the current model and returns true when they are
		/// handled. On an HtmlColorMap, originalHtml becomes the default state's default color, and
		/// currentHtml becomes both its stored and its selected color. On a sizable element,
		/// className sets the name and value sets the default option value. On a layout item, value
		/// and customValue fill the default option value. On a property variant value, optionName
		/// and optionValueName fill its first option.
		/// </summary>
		public static bool Deserialize_UnknownAttribute(XmlAttributeEventArgs xmlAttribute)
		{
			// selectedHtml is accepted and dropped before any of the color-state setup below runs.
			if (xmlAttribute.ObjectBeingDeserialized is HtmlColorMap && xmlAttribute.Attr.Name == "selectedHtml")
			{
				return true;
			}
			HtmlColorMap hcolorMap = xmlAttribute.ObjectBeingDeserialized as HtmlColorMap;
			if (hcolorMap != null)
			{ 
				// A map read without color states first gets one state per ColorVariant option
				// value, so the default state lookup that follows has entries to pick from.
				if (!hcolorMap.ColorStates.Any())
				{
					foreach (var o in DesignSystemOptions.Definitions.ColorVariant.OptionValues)
					{
						hcolorMap.ColorStates.Add(new HtmlColorMap.ColorState { ColorVariant = o });
                    }
                }
			    var colorState = hcolorMap.GetDefaultColorState();
                if (xmlAttribute.Attr.Name == "originalHtml")
                {
                    colorState.DefaultHtmlColor = xmlAttribute.Attr.Value;
                }
                else if (xmlAttribute.Attr.Name == "currentHtml")
                {
                    colorState.StoredHtmlColor = xmlAttribute.Attr.Value;
                    colorState.SelectedHtmlColor = xmlAttribute.Attr.Value;
                }
                else
                {
                    return false;
                }
                return true;
			}
			else
			{
				Settings.DesignSystemConfigurationWizard.SizableElement sizableElement = xmlAttribute.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard.SizableElement;
				if (sizableElement != null)
				{
					if (xmlAttribute.Attr.Name == "className")
					{
						sizableElement.Name = xmlAttribute.Attr.Value;
						return true;
					}
					else if (xmlAttribute.Attr.Name == "value")
					{
						sizableElement.DefaultOptionValue().Value = xmlAttribute.Attr.Value;
						return true;
					}
					else if (xmlAttribute.Attr.Name == "classPropertyName")
					{
						// classPropertyName is accepted, but its value is not kept.
						return true;
					}
				}
				else
				{
					Settings.DesignSystemConfigurationWizard.LayoutItem layoutItem = xmlAttribute.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard.LayoutItem;
					if (layoutItem != null)
					{
						if (xmlAttribute.Attr.Name == "value")
						{
							layoutItem.DefaultOptionValue().Value = xmlAttribute.Attr.Value;
							return true;
						}
						else if (xmlAttribute.Attr.Name == "customValue")
						{
							// An unparsable value leaves CustomValue false, because TryParse
							// writes false on failure.
							bool.TryParse(xmlAttribute.Attr.Value, out layoutItem.DefaultOptionValue().CustomValue);
							return true;
						}
					} 
                    else
                    {
                        Settings.DesignSystemConfigurationWizard.SavedValue.PropertyVariantValue propertyVariant = xmlAttribute.ObjectBeingDeserialized as Settings.DesignSystemConfigurationWizard.SavedValue.PropertyVariantValue;
                        if (propertyVariant != null)
                        {
                            // Makes sure a first option exists to receive optionName and
                            // optionValueName.
                            if (!propertyVariant.Options.Any())
                            { 
                                propertyVariant.Options.Add(new Settings.DesignSystemConfigurationWizard.SavedValue.PropertyVariantOption());
                            }
                            if (xmlAttribute.Attr.Name == "optionName")
                            {
                                propertyVariant.Options.First().OptionName = xmlAttribute.Attr.Value;
                                return true;
                            }
                            else if (xmlAttribute.Attr.Name == "optionValueName")
                            {
                                propertyVariant.Options.First().OptionValueName = xmlAttribute.Attr.Value;
                                return true;
                            }
                            // Any other attribute on a property variant value is still treated as
                            // handled.
                            return true;
                        }
                    }
				}
			}
			return false;
		}

		private static void DesignSystemCfg_UnknownElement(object sender, XmlElementEventArgs e)
		{
			// Unhandled content is logged as a warning naming the file, and deserialization
			// carries on.
			if (!Deserialize_UnknownElement(e))
				SELDAZOOutput.Warning("Unexpected element \"" + e.Element.Name + "\" loading \"" + DesignSystemCfgXmlName + "\"");
		}

		private static void DesignSystemCfg_UnknownAttribute(object sender, XmlAttributeEventArgs e)
		{
			if (!Deserialize_UnknownAttribute(e))
				SELDAZOOutput.Warning("Unexpected attribute " + e.Attr.Name + "=\"" + e.Attr.Value + "\" loading \"" + DesignSystemCfgXmlName + "\"");
		}

		public static DscTheme GetTheme(string themeName)
		{
			// Matches the theme name ignoring case and returns null when no theme matches.
			return Instance.Themes.FirstOrDefault(x => string.Compare(x.Name, themeName, true) == 0);
		}

		public static int GetThemeIndex(string themeName)
		{
			// Uses the same case-ignoring match and returns -1 when no theme matches.
			return Instance.Themes.FindIndex(x => string.Compare(x.Name, themeName, true) == 0);
		}
	}
}
