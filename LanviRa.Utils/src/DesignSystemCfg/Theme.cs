/*
 * Describes one design-system theme that is read from XML, plus lookups for its web layout sets,
 * images, colors, color schemes and master pages. Many values are resolved through ParentTheme,
 * which is the theme named by DscSettings.ActualThemeName, so a theme based on another theme uses
 * the base theme's colors, schemes, items groups and master pages. Master pages are found by
 * scanning the KB export for master-page web panels that reference the theme, and the result is
 * cached on first read.
 */
namespace LanviRa.Utils.DesignSystemCfg
{
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Properties;
	using LanviRa.Utils.PropertiesDefinition;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Linq;
	using System.Xml.Serialization;
	using static LanviRa.Utils.Settings;

	public class Theme
	{
		[XmlAttribute(AttributeName = "name")]
		public string Name;
		[XmlAttribute(AttributeName = "description")]
		public string Description;
		[XmlAttribute(AttributeName = "sampleImage")]
		public string SampleImageName;
		[XmlAttribute(AttributeName = "UX")]
		public string UX;
		
		[XmlAttribute(AttributeName = "defaultColorScheme")]
		public string DefaultColorSchemeName;

		[XmlAttribute(AttributeName = "defaultMasterPage")]
		public string DefaultMasterPageName;
		
		[XmlIgnore]
		public string StoredColorSchemeName => ParentTheme != null ? ParentTheme.StoredColorSchemeName : DefaultColorSchemeName;

		[XmlIgnore]
		public string MasterPageName
		{
			get
			{
				if (DscSettings?.SelectedMasterPageName != null)
					return DscSettings.SelectedMasterPageName;
				if (DefaultMasterPageName != null)
					return DefaultMasterPageName;
				if (ActualMasterPages != null && ActualMasterPages.Count > 0)
					return DefaultMasterPage.Name;
				return null;
			}
		}

		[XmlArray(ElementName = "webLayoutSets")]
		[XmlArrayItem(ElementName = "webLayoutSet")]
		public List<WebLayoutSet> WebLayoutSets;

		[XmlArray(ElementName = "images")]
		[XmlArrayItem(ElementName = "image")]
		public List<ImageDescription> Images;

		[Browsable(false)]
		[XmlArray(ElementName = "colors")]
		[XmlArrayItem(ElementName = "color")]
        public List<ThemeColor> Colors;

		private List<ThemeColor> m_themeColors = null;
	    [Browsable(false)]
	    [XmlArray("colorSchemes")]
	    [XmlArrayItem("colorScheme")]
        public List<ColorSchemeDescription> ColorSchemes;

	    [Browsable(false)]
	    [XmlArray("itemsGroups")]
	    [XmlArrayItem("itemsGroup")]
	    public List<ItemsGroup> ItemsGroups;

		[XmlElement("DesignSystemConfigurationWizard")]
	    public DesignSystemConfigurationWizard DscSettings;

		/// <summary>
		/// Starting every list empty means an XML document that leaves out an array still gives an
		/// empty list instead of null.
		/// </summary>
		public Theme()
		{
			WebLayoutSets = new List<WebLayoutSet>();
			Images = new List<ImageDescription>();
			Colors = new List<ThemeColor>();
			ItemsGroups = new List<ItemsGroup>();
			InitColorsFromAttribute();
			ColorSchemes = new List<ColorSchemeDescription>();
		}

		/// <summary>
		/// The List indexer throws when the position is outside 0 to Count - 1.
		/// </summary>
		public WebLayoutSet GetWebLayoutSet(int position)
		{
			return WebLayoutSets[position];
		}

		public WebLayoutSet GetWebLayoutSet(string description)
		{
			// Matching on Description ignores case, so "Main" and "main" find the same set.
			return WebLayoutSets.FirstOrDefault(x => String.Compare(x.Description, description, true) == 0);
		}

		public WebLayoutSet GetWebLayoutSetWithObject(string objectName)
		{
			// Returns the first set in list order that has a layout for the object; later sets
			// holding the same object are never reached.
			return WebLayoutSets.FirstOrDefault(x => x.GetWebLayout(objectName) != null);
		}

		public int GetWebLayoutSetIndex(WebLayoutSet webLayoutSet)
		{
			return GetWebLayoutSetIndex(webLayoutSet.Description);
		}

		public int GetWebLayoutSetIndex(string description)
		{
			// Returns -1 when no description matches, as List.FindIndex does.
			return WebLayoutSets.FindIndex(x => String.Compare(x.Description, description, true) == 0);
		}

		public string GetImageColor(string imageName)
		{
			ImageDescription image = Images.FirstOrDefault(x => String.Compare(x.Name, imageName, true) == 0);
			return image != null ? image.Name : null;
		}

		[XmlIgnore]
		public List<ThemeColor> ActualColors
		{
			get
			{
				if (ParentTheme != null)
					return ParentTheme.ActualColors;
				else if (Colors.Count > 0)
					return Colors;
				else
				{
					// The list derived from the first color scheme is built once and reused. It
					// takes only scheme color names and uses each name as the description too. It
					// needs at least one color scheme, because index 0 is read.
					if (m_themeColors == null)
					{
						m_themeColors = new List<ThemeColor>();
						m_themeColors.AddRange(ActualColorSchemes[0].Colors.Select(x => new ThemeColor() {Name = x.Name, readDescription = x.Name}));
					}
					return m_themeColors;
				}
					
			}
		}

	    [XmlIgnore]
	    public List<ColorSchemeDescription> ActualColorSchemes =>
	        ParentTheme == null ? ColorSchemes : ParentTheme.ColorSchemes;

        [XmlIgnore]
	    public List<ItemsGroup> ActualItemsGroups => ParentTheme == null ? ItemsGroups : ParentTheme.ActualItemsGroups;

		[XmlIgnore]
		public string SampleImageFile => Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", SampleImageName);

		[XmlIgnore]
		public DefaultUXConfiguration DefaultUX
		{
			get
			{
				DefaultUXConfiguration result;
				// An unparsable or missing UX falls back to the parent's value, then to the theme
				// name parsed as a setting, then to SELDAZOOrion.
				if (Enum.TryParse(UX, out result))
					return result;
				else if (ParentTheme != null)
					return ParentTheme.DefaultUX;
				else
				{
					// A name that does not parse yields SELDAZOOrion.
					if (!Enum.TryParse(Name, out result))
						result = DefaultUXConfiguration.SELDAZOOrion;
					return result;
				}
			}
		}

		public void InitColorsFromAttribute()
		{
		}

		public Theme ParentTheme
		{
			get
			{
				// A theme whose ActualThemeName equals its own Name counts as having no parent,
				// which stops it resolving to itself. The lookup runs again on every read and is
				// never cached.
				return BasedOnTheme != null && BasedOnTheme != Name ? DesignSystemCfg.GetTheme(BasedOnTheme) : null;
			}
		}

		public Theme ActualTheme  => ParentTheme != null ? ParentTheme : this;

        public ColorSchemeDescription GetColorScheme(string name)
	    {
	        // Unlike the other lookups here, the name comparison is exact and case-sensitive.
	        return ActualColorSchemes.FirstOrDefault(x => x.Name == name);
	    }

		public string GetDefaultMasterPageName()
		{
			// Checks the XML default before the wizard selection, which is the reverse of
			// MasterPageName's order, and never falls back to the first master page.
			return DefaultMasterPageName ?? DscSettings?.SelectedMasterPageName;
		}
		
		public override string ToString()
		{
			return Name;
		}

		[XmlIgnore]
		public string ActualName => BasedOnTheme ?? Name;
		
		[XmlIgnore]
        public string BasedOnTheme => DscSettings?.ActualThemeName;

        private List<ObjectHeader> m_MasterPages;

		[XmlIgnore]
		public List<ObjectHeader> ActualMasterPages
		{
			get
			{
				// Computed once per instance. Later changes to DscSettings or to the export
				// contents do not reset the cache.
				if (m_MasterPages == null)
				{
					if (ParentTheme != null)
						m_MasterPages = ParentTheme.ActualMasterPages;
					else
					{
						m_MasterPages = new List<ObjectHeader>();
						foreach (Artech.Architecture.Common.Services.IExportItem item in DesignSystemCfg.Xpz.ObjectsInXpz(Context.Model))
						{
							if (item.Type == typeof(WebPanel).GUID)
							{
								System.Xml.XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(item.ObjectName, item.Type);
								// Only web panels whose XML can be read and whose type is
								// MasterPage go on to the theme-reference check.
								if (xmlNode != null && WebPanelTypeProperty.Instance.GetValue(xmlNode) == WBP.Type_Enum.MasterPage)
								{
									KBObjectReference themeReference = ThemeProperty.Instance.GetValue(xmlNode, Context.Model);
									// The theme reference's fully qualified name is compared with
									// ActualName, ignoring case. A based-on theme name is
									// therefore matched when one is set.
									if (themeReference != null && themeReference != KBObjectReference.None && String.Compare(ActualName, themeReference.GetFullQualifiedName(Context.Model), true) == 0)
										m_MasterPages.Add(new ObjectHeader(typeof(WebPanel).GUID, item.QualifiedName.ToString(), item.ObjectDescription));
								}
							}
						}
					}
				}
				return m_MasterPages;
			}
		}

		public ObjectHeader GetMasterPage(string name)
		{
			return ActualMasterPages.FirstOrDefault(x => String.Compare(x.Name, name, true) == 0);
		}

		public ObjectHeader GetMasterPageAt(int pos)
		{
			return ActualMasterPages[pos];
		}

		/// <summary>
		/// Throws when no master page was found. MasterPageName checks Count before it reads this.
		/// </summary>
		public ObjectHeader DefaultMasterPage => ActualMasterPages[0];
		

		public int GetMasterPagePosition(ObjectHeader masterPage)
		{
			if (masterPage != null)
                return ActualMasterPages.FindIndex(x => masterPage.Equals(x));
			else
				return -1;
		}

        public bool HasMasterPage(ObjectHeader masterPage)
		{
			return GetMasterPagePosition(masterPage) >= 0;
		}
    }
}
