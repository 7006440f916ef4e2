/*
 * Describes a theme loaded from XML and resolves most of its settings through a lookup chain: the
 * parent theme named by the wizard settings, then its own non-empty lists, then the theme named by
 * OriginalThemeName via DesignSystemCfg.GetTheme, though the order differs per member. Several
 * results are cached in fields: color variants, base colors, flattened colors, master pages and
 * the style object. Model close and style object changes clear part of these caches. StyleObject
 * finds or builds the KB style object, and ActualItemsGroups binds sizable items to it once and
 * applies stored wizard values. Color maps for the wizard merge the chosen scheme with the last
 * saved colors.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Services;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Preview;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using LanviRa.Utils.ThemesManagement;
using LanviRa.Utils;

namespace LanviRa.Utils.DesignSystemCfg
{

	#region Json root [Wizard-generated code]
	/// <summary>
	/// The constructor subscribes to Context.Closed, so Dispose must be called to unsubscribe;
	/// until then, each model close keeps invoking this instance's handler.
	/// </summary>
	public class DscTheme: IDisposable
	{
		#region Constructor

		public DscTheme()
		{
			Context.Closed += Context_Closed;
		}

		public void Dispose()
		{
			Context.Closed -= Context_Closed;
		}

		/// <summary>
		/// On model close, drops the style object, the sizable-item flag, the flattened colors and
		/// the master pages, so they are rebuilt against the next model.
		/// </summary>
		void Context_Closed(KBModel Model)
		{
			StyleObjectChanged();
			m_MasterPages = null;
		}

		#endregion Constructor
		#region Serialized items

		[XmlAttribute("type")]
		public StyleTypes Type = StyleTypes.Theme;

		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("description")]
		public string Description;

		[XmlAttribute("sampleImage")]
		public string SampleImageName;

		[XmlArray("sample-images"), XmlArrayItem("sample-image")]
		public List<string> SampleImageNames;

		[XmlAttribute("UX")]
		public string UX;

		[XmlAttribute("defaultColorScheme")]
		public string DefaultColorSchemeName;

		/// <summary>
		/// Kept as raw text so that a missing or unparsable attribute can fall back to a default in
		/// ShowWhenSelectedOnly.
		/// </summary>
		[Browsable(false), XmlAttribute("showWhenSelectedOnly")]
		public string _showWhenSelectedOnly;

		[XmlIgnore]
		public bool ShowWhenSelectedOnly
		{
			get
			{
				bool setting;
				if (_showWhenSelectedOnly != null &&
					bool.TryParse(_showWhenSelectedOnly, out setting))
				{
					return setting;
				}

				// Reached when the attribute is absent or not a value bool.TryParse accepts, for
				// example "yes". Themes then show only when selected, and other style types always
				// show.
				return Type == StyleTypes.Theme;
			}
		}

		[XmlAttribute("originalThemeName")]
		public string OriginalThemeName;

		/// <summary>
		/// Uses the original theme's raw DefaultColorSchemeName, not its resolved value, so this
		/// fallback goes only one level deep.
		/// </summary>
		public string ActualDefaultColorSchemeName
		{
			get
			{
				if (DefaultColorSchemeName != null)
				{
					return DefaultColorSchemeName;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.DefaultColorSchemeName;
				}
				return null;
			}
		}

		/// <summary>
		/// Follows the parent chain to its root and only then applies ActualDefaultColorSchemeName.
		/// </summary>
		[XmlIgnore]
		public string StoredColorSchemeName
		{
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.StoredColorSchemeName;
				}
				return ActualDefaultColorSchemeName;
			}
		}

		[XmlAttribute("defaultMasterPage")]
		public string DefaultMasterPageName;

		/// <summary>
		/// Order: own attribute, then the wizard selection, then the original theme's resolved
		/// value, which recurses through further original themes.
		/// </summary>
		public string ActualDefaultMasterPageName
		{
			get
			{
				if (DefaultMasterPageName != null)
				{
					return DefaultMasterPageName;
				}
				if (DscSettings?.SelectedMasterPageName != null)
				{
					return DscSettings?.SelectedMasterPageName;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualDefaultMasterPageName;
				}
				return null;
			}
		}

		/// <summary>
		/// Unlike ActualDefaultMasterPageName, the wizard selection wins over the attribute here.
		/// The last resort is the first master page found, and it is read only after the Count
		/// check so DefaultMasterPage cannot be hit on an empty list.
		/// </summary>
		[XmlIgnore]
		public string MasterPageName
		{
			get
			{
				if (DscSettings?.SelectedMasterPageName != null)
				{
					return DscSettings.SelectedMasterPageName;
				}
				if (ActualDefaultMasterPageName != null)
				{
					return ActualDefaultMasterPageName;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.MasterPageName;
				}
				if (ActualMasterPages?.Count > 0)
				{
					return DefaultMasterPage.Name;
				}
				return null;
			}
		}

		[Browsable(false), XmlArray("webLayoutSets"), XmlArrayItem("webLayoutSet")]
		public List<WebLayoutSet> readWebLayoutSets;

		/// <summary>
		/// The parent wins over this theme's own list. When nothing else applies, the own list is
		/// returned as is, and it may be empty or null.
		/// </summary>
		[XmlIgnore]
		public List<WebLayoutSet> ActualWebLayoutSets
		{
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.ActualWebLayoutSets;
				}
				if (readWebLayoutSets?.Count > 0)
				{
					return readWebLayoutSets;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualWebLayoutSets;
				}
				return readWebLayoutSets;
			}

		}

		/// <summary>
		/// The index overload throws when the position is out of range. The description lookups
		/// ignore case and return null or -1 when nothing matches.
		/// </summary>
		public WebLayoutSet GetWebLayoutSet(int position) => ActualWebLayoutSets[position];
		public WebLayoutSet GetWebLayoutSet(string description) => ActualWebLayoutSets.FirstOrDefault(x => String.Compare(x.Description, description, true) == 0);
		/// <summary>
		/// Returns the first layout set that has a layout for the named object.
		/// </summary>
		public WebLayoutSet GetWebLayoutSetWithObject(string objectName) => ActualWebLayoutSets.FirstOrDefault(x => x.GetWebLayout(objectName) != null);

		public int GetWebLayoutSetIndex(WebLayoutSet webLayoutSet) => GetWebLayoutSetIndex(webLayoutSet.Description);
		public int GetWebLayoutSetIndex(string description) => ActualWebLayoutSets.FindIndex(x => String.Compare(x.Description, description, true) == 0);

		[Browsable(false), XmlArray("color-variants"), XmlArrayItem("color-variant")]
		public List<SupportedColorVariant> readColorVariants;

		List<SupportedColorVariant> m_colorVariants;
		[XmlIgnore]
		public List<SupportedColorVariant> ColorVariants
		{
			get
			{
				// Resolved once and then cached. The order is: own read list if it has entries,
				// then the parent's, then the original theme's. The result is never null, because
				// an empty list replaces a failed lookup.
				if (m_colorVariants == null)
				{
					if (readColorVariants?.Count > 0)
					{
						m_colorVariants = readColorVariants;
					}
					else if (ParentTheme != null)
					{
						m_colorVariants = ParentTheme.ColorVariants;
					}
					else if (OriginalThemeName != null)
					{
						m_colorVariants = DesignSystemCfg.GetTheme(OriginalThemeName)?.ColorVariants;
					}
					if (m_colorVariants == null)
					{
						m_colorVariants = new List<SupportedColorVariant>(); // empty
					}
				}
				return m_colorVariants;
			}
		}
		public SupportedColorVariant GetColorVariant(string name)
		{
			// Matches names ignoring case and returns SupportedColorVariant.Empty instead of null
			// when nothing matches.
			return ColorVariants.Find(x => x.Name.EqualsIgnoreCase(name)) ?? SupportedColorVariant.Empty;
		}

		[Browsable(false), XmlArray("base-colors"), XmlArrayItem("base-color")]
		public List<SupportedBaseColor> readBaseColors;

		List<SupportedBaseColor> m_BaseColors;
		[XmlIgnore]
		public List<SupportedBaseColor> BaseColors
		{
			get
			{
				// Same resolution and caching as ColorVariants: own list, then parent, then
				// original theme, else an empty list.
				if (m_BaseColors == null)
				{
					if (readBaseColors?.Count > 0)
					{
						m_BaseColors = readBaseColors;
					}
					else if (ParentTheme != null)
					{
						m_BaseColors = ParentTheme.BaseColors;
					}
					else if (OriginalThemeName != null)
					{
						m_BaseColors = DesignSystemCfg.GetTheme(OriginalThemeName)?.BaseColors;
					}
					if (m_BaseColors == null)
					{
						m_BaseColors = new List<SupportedBaseColor>(); // empty
					}
				}
				return m_BaseColors;
			}
		}
		public SupportedBaseColor GetBaseColor(string name)
		{
			// Returns SupportedBaseColor.Empty rather than null when no name matches, ignoring
			// case.
			return BaseColors.Find(x => x.Name.EqualsIgnoreCase(name))?? SupportedBaseColor.Empty;
		}


		[XmlArray("images"), XmlArrayItem("image")]
		[Browsable(false)]
		public List<ImageDescription> Images = new List<ImageDescription>();

		[XmlIgnore]
		public List<ImageDescription> ActualImages
		{
			// The parent takes precedence, then own images if any, then the original theme's
			// images.
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.ActualImages;
				}
				if (Images.Count > 0)
				{
					return Images;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualImages;
				}
				return Images;
			}
		}

		/// <summary>
		/// Returns the stored Name of the image matched ignoring case, or null when no image
		/// matches.
		/// </summary>
		public string GetImageColor(string imageName)
		{
			return ActualImages.FirstOrDefault(x => String.Compare(x.Name, imageName, true) == 0)?.Name;
		}


		/// <summary>
		/// One list holds both single colors and color groups; the XML element name, color or
		/// colorGroup, selects the type that is created.
		/// </summary>
		[XmlArray("colors"), XmlArrayItem("color", typeof(ThemeColor)), XmlArrayItem("colorGroup", typeof(StyleColorGroup))]
		[Browsable(false)]
		public List<StyleColor> Colors = new List<StyleColor>();

		public List<StyleColor> GroupedStyleColors
		{
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.GroupedStyleColors;
				}
				if (Colors.Count > 0)
				{
					return Colors;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.GroupedStyleColors;
				}
				return Colors;
			}
		}

		List<ThemeColor> m_themeColors = null;
		[XmlIgnore]
		public List<ThemeColor> ActualColors
		{
			get
			{
				// Flattens groups one level. Example: [A, group{B, C}] becomes [A, B, C].
				// StyleColor subtypes other than ThemeColor and StyleColorGroup are skipped.
				// StyleObjectChanged clears the cache.
				if (m_themeColors == null)
				{
					m_themeColors = new List<ThemeColor>();
					foreach (StyleColor sc in GroupedStyleColors)
					{
						ThemeColor tc = sc as ThemeColor;
						if (tc != null)
						{
							m_themeColors.Add(tc);
						}
						else
						{
							StyleColorGroup sg = sc as StyleColorGroup;
							if (sg != null)
							{
								m_themeColors.AddRange(sg.Colors);
							}
						}
					}
				}
				return m_themeColors;
			}
		}

		[XmlArray("colorSchemes"), XmlArrayItem("colorScheme")]
		[Browsable(false)]
		public List<ColorScheme> ColorSchemes = new List<ColorScheme>();

		[XmlIgnore]
		public List<ColorScheme> ActualColorSchemes
		{
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.ActualColorSchemes;
				}
				if (ColorSchemes.Count > 0)
				{
					return ColorSchemes;
				}
				if (OriginalThemeName != null)
				{
					return DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualColorSchemes;
				}
				return ColorSchemes;
			}
		}

		[XmlArray("itemsGroups"), XmlArrayItem("itemsGroup")]
		[Browsable(false)]
		public List<ItemsGroup> ItemsGroups = new List<ItemsGroup>();


		/// <summary>
		/// Resolves groups as the other lists do, then binds their sizable items to the style
		/// object unless that was already done for the current style object.
		/// </summary>
		public List<ItemsGroup> ActualItemsGroups()
		{
			List<ItemsGroup> groups;
			if (ParentTheme != null)
			{
				groups = ParentTheme.ActualItemsGroups();
			}
			else if (ItemsGroups.Count > 0)
			{
				groups = ItemsGroups;
			}
			else
			{
				if (OriginalThemeName != null)
				{
					groups = DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualItemsGroups();
				}
				else
				{
					groups = ItemsGroups;
				}
			}
			InitializeSizableItems(groups);
			return groups;
		}

		/// <summary>
		/// Lazily yields every sizable item of every resolved group, in group order.
		/// </summary>
		public IEnumerable<SizableItem> AllSizableItems()
		{
			foreach (var itemsGroup in ActualItemsGroups())
			{
				foreach (var item in itemsGroup.SizableItems)
					yield return item;
			}
		}

		[XmlIgnore]
		public string SampleImageFile
		{
			get { return Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", SampleImageName); }
		}

		[XmlIgnore]
		public IEnumerable<string> SampleImageFiles
		{
			get
			{
				// The list of names is used when it has entries; otherwise the result is the
				// single SampleImageFile.
				if (SampleImageNames.Any())
				{
					return SampleImageNames.Select(s => Path.Combine(Constants.ToolsDirectory, "DesignSystemConfigurationWizard", s));
				}

				return new string[] { SampleImageFile };
			}
		}

		[XmlIgnore]
		public DesignSystemFamily DefaultUX
		{
			get
			{
				if (ParentTheme != null)
				{
					return ParentTheme.DefaultUX;
				}

				// Tries UX, then Name, as an enum name. If both fail, Enum.TryParse leaves ux at
				// the enum's default value.
				DesignSystemFamily ux;
				if (!Enum.TryParse(UX, out ux))
				{
					Enum.TryParse(Name, out ux);
				}

				return ux;
			}
		}

		[XmlElement("DesignSystemConfigurationWizard")]
		public Settings.DesignSystemConfigurationWizard DscSettings;

		/// <summary>
		/// The parent is the theme named by the wizard settings' ActualThemeName. A name equal to
		/// this theme's own is ignored so the theme never returns itself. The lookup runs on every
		/// access.
		/// </summary>
		public DscTheme ParentTheme
		{
			get
			{
				if (BasedOnThemeName != null &&
					BasedOnThemeName != Name)
				{
					return DesignSystemCfg.GetTheme(BasedOnThemeName);
				}

				return null;
			}
		}

		public DscTheme ActualTheme
		{
			get
			{
				return ParentTheme ?? this;
			}
		}

		public ColorScheme GetColorScheme(string name)
		{
			// Matches names exactly and case-sensitively, and returns null when the scheme is
			// absent.
			return ActualColorSchemes.FirstOrDefault(x => x.Name == name);
		}

		#endregion Serialized items

		#region ToString()

		public override string ToString()
		{
			return Name;
		}

		#endregion ToString()
		#region Aux

		[XmlIgnore]
		public StyleTypes ActualType
		{
			// Looks at the direct parent's Type only, not further up the chain.
			get
			{
				if (ParentTheme == null)
				{
					return Type;
				}
				return ParentTheme.Type;
			}
		}

		[XmlIgnore]
		public string ActualName => BasedOnThemeName ?? Name;

		[XmlIgnore]
		public string BasedOnThemeName => DscSettings?.ActualThemeName;

		List<ObjectHeader> m_MasterPages;

		[XmlIgnore]
		public List<ObjectHeader> ActualMasterPages
		{
			get
			{
				// Without a parent or original theme, scans the XPZ for master-type web panels
				// whose Theme property names ActualName, comparing full qualified names ignoring
				// case. The list stays cached until the model closes.
				if (m_MasterPages == null)
				{
					if (ParentTheme != null)
					{
						m_MasterPages = ParentTheme.ActualMasterPages;
					}
					else if (OriginalThemeName != null)
					{
						m_MasterPages = DesignSystemCfg.GetTheme(OriginalThemeName)?.ActualMasterPages;
					}
					else
					{
						m_MasterPages = new List<ObjectHeader>();
						foreach (IExportItem xpzObject in DesignSystemCfg.Xpz.ObjectsInXpz(Context.Model))
						{
							if (xpzObject.Type != typeof(WebPanel).GUID)
								continue;

							XmlNode xmlNode = DesignSystemCfg.Xpz.GetObjectXml(xpzObject.ObjectName, xpzObject.Type);
							if (xmlNode == null || WebPanelTypeProperty.Instance.GetValue(xmlNode) != WBP.Type_Enum.Master)
								continue;

							KBObjectReference theme = ThemeProperty.Instance.GetValue(xmlNode, Context.Model);
							if (theme != null && theme != KBObjectReference.None &&
								String.Compare(ActualName, theme.GetFullQualifiedName(Context.Model), true) == 0)
							{
								m_MasterPages.Add(new ObjectHeader(typeof(WebPanel).GUID, xpzObject.QualifiedName.ToString(), xpzObject.ObjectDescription));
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

		public ObjectHeader GetMasterPageAt(int pos) => ActualMasterPages[pos];

		/// <summary>
		/// Throws when there are no master pages, so callers should check ActualMasterPages.Count
		/// first.
		/// </summary>
		public ObjectHeader DefaultMasterPage => ActualMasterPages[0];

		public int GetMasterPagePosition(ObjectHeader masterPage)
		{
			// A null master page yields -1, so HasMasterPage returns false for it.
			if (masterPage == null)
				return -1;

			return ActualMasterPages.FindIndex(x => masterPage.Equals(x));
		}

		public bool HasMasterPage(ObjectHeader masterPage)
		{
			return GetMasterPagePosition(masterPage) >= 0;
		}

		KBObject m_styleKBObject;
		StyleObject m_styleobject;

		public StyleObject StyleObject
		{
			get
			{
				// Clearing the flag makes the next ActualItemsGroups re-bind sizable items to the
				// newly loaded object.
				if (m_styleKBObject == null)
				{
					m_sizableItemsInitialized = false;
					m_styleKBObject = LanviRa.Utils.StyleObject.GetKBObject(Context.Model, ActualName);
					// If the KB has no style object with this name, a DesignSystem or Theme is
					// created according to ActualType, filled from the XPZ, and paired with the
					// preview CSS file named after its qualified name.
					if (m_styleKBObject == null)
					{
						if (ActualType == StyleTypes.DesignSystem)
						{
							m_styleKBObject = new DesignSystem(Context.Model);
						}
						else
						{
							m_styleKBObject = new Artech.Genexus.Common.Objects.Theme(Context.Model);
						}

						m_styleKBObject.Name = ActualName;
						UpdateStyleObjectFromXpz(m_styleKBObject);
						var styleCSS = File.ReadAllText(Path.Combine(LanviRaPreviewProvider.PreviewDirectory, m_styleKBObject.QualifiedNameString + ".css"));
						string previewDir = LanviRaPreviewProvider.PreviewDirectory.Replace("\\", "/");
						styleCSS = Regex.Replace(styleCSS, @"(url\('file:\/\/\/).*?\/([a-z0-9 \._-]+)'\)", @"$1" + previewDir + @"/$2')", RegexOptions.IgnoreCase);
						m_styleobject = new StyleObject(m_styleKBObject, styleCSS);
					}
					else
					{
						m_styleobject = new StyleObject(m_styleKBObject);
					}
					// Base object changes then call StyleObjectChanged, which drops the cached KB
					// object and dependent caches.
					m_styleobject.BaseObjectChangedMethod = StyleObjectChanged;
				}
				return m_styleobject;
			}

		}

		/// <summary>
		/// Finds the theme definition's XPZ by qualified name and takes the object's XML. It
		/// creates and saves any missing module for each dotted prefix, then imports the XML into
		/// the given object without updating tools or the theme. Example: "A.B.Name" ensures
		/// modules A and A.B under the root.
		/// </summary>
		public static void UpdateStyleObjectFromXpz(KBObject xpzStyleObject)
		{
			SELDAZOOutput.Message("Importing " + xpzStyleObject.QualifiedNameString + " from " + ThemesManagement.Definitions.GetTheme(xpzStyleObject.QualifiedNameString)?.Xpz.FullXmlFileName);

			XmlNode xmlNode = ThemesManagement.Definitions.GetTheme(xpzStyleObject.QualifiedNameString)?.Xpz.GetObjectXml(new QualifiedName(xpzStyleObject.QualifiedNameString), xpzStyleObject.Type);

			// The object must exist in the XPZ with a fullyQualifiedName attribute; a null node
			// here throws.
			string fQName = xmlNode.Attributes["fullyQualifiedName"].Value;
			string[] modules = fQName.Split('.');
			if (modules.Length > 1)
			{
				Module parentModule = Module.GetRoot(xpzStyleObject.Model);
				for (int i = 0; i < modules.Length - 1; ++i)
				{
					var subModule = parentModule.Submodules.FirstOrDefault(sm => sm.Name == modules[i]);
					if (subModule == null)
					{
						subModule = new Module(xpzStyleObject.Model);
						subModule.Parent = parentModule;
						subModule.Name = modules[i];
						subModule.Save();
					}
					parentModule = subModule;
				}
			}

			ImportOptions importOptions = ImportExport.DoNotUpdateToolsImportOptions;
			importOptions.ThemeImportBehavior = ImportOptions.ThemeOptions.DoNotUpdateTheme;
			ImportExport.ImportInObject(xmlNode.OuterXml, importOptions, xpzStyleObject);

		}

		void StyleObjectChanged()
		{
			m_styleKBObject = null;
			m_sizableItemsInitialized = false;
			m_themeColors = null;
		}

		bool m_sizableItemsInitialized = false;

		/// <summary>
		/// The flag is set before the loop, so the work runs only once until StyleObjectChanged or
		/// a new style object load resets it.
		/// </summary>
		void InitializeSizableItems(List<ItemsGroup> itemsGroups)
		{
			if (!m_sizableItemsInitialized)
			{
				m_sizableItemsInitialized = true;
				foreach (ItemsGroup itemsGroup in itemsGroups)
				{
					foreach (SizableItem sizableItem in itemsGroup.SizableItems)
					{
						sizableItem.CfgProperty.InitializeCfgProperty(StyleObject, sizableItem);
						foreach (CfgProperty item in sizableItem.CfgProperty.PropertiesToSet)
						{
							SetValueFromSettings(sizableItem.SelectorType, sizableItem.SelectorId, sizableItem.VariableId, item);
						}
					}
				}
			}
		}

		void SetValueFromSettings(CssSelectorTypes elementType, string elementId, string variableId, CfgProperty cfgProperty)
		{
			// When there are no settings or no stored element for this selector, variable and
			// property, the property keeps its initialized value.
			Settings.DesignSystemConfigurationWizard.SizableElement sizableElement = DscSettings?.GetSizableElement(elementType, elementId, variableId, cfgProperty);
			sizableElement?.SetValues(cfgProperty);
		}



		/// <summary>
		/// Builds one map per flattened theme color, keyed by name. Each map starts from the saved
		/// map when there is one, otherwise a new one, and is then updated from the scheme color. A
		/// scheme without that color gets a name-only SchemeColor. Duplicate color names make
		/// Dictionary.Add throw.
		/// </summary>
		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors(string styleName, string selectedColorScheme)
		{
			Dictionary<string, HtmlColorMap> result = new Dictionary<string, HtmlColorMap>();
			List<HtmlColorMap> currentColors = LastSavedColorMaps;
			ColorScheme colorScheme = GetColorScheme(selectedColorScheme);
			foreach (ThemeColor themeColor in ActualColors)
			{
				SchemeColor sColor = colorScheme.GetSchemeColor(themeColor.Name);
				if (sColor == null)
				{
					sColor = new SchemeColor()
					{
						Name = themeColor.Name,
					};
				}
				// The clone keeps edits to the result out of the list that LastSavedColorMaps
				// returned.
				HtmlColorMap hColor = currentColors.Find(x => x.Name.EqualsIgnoreCase(themeColor.Name))?.Clone();
				if (hColor == null)
				{
					hColor = new HtmlColorMap(themeColor.Name);
				}
				// The flag is true when the requested style or scheme differs from the one
				// currently held in the wizard settings.
				hColor.UpdateData( sColor,
					styleName != DesignSystemCfgSettings.Instance?.ActualThemeName ||
					selectedColorScheme != DesignSystemCfgSettings.Instance?.ColorScheme.Name);
				result.Add(hColor.Name, hColor);
			}
			return result;
		}

		/// <summary>
		/// For the theme currently held in the wizard settings, starts from copies of the changed
		/// colors and that scheme's name. Otherwise it starts empty with the stored scheme. It then
		/// adds every stored scheme color not yet present by exact name. Example: changed [Primary]
		/// and scheme [Primary, Secondary] give Primary as changed and Secondary as stored.
		/// </summary>
		List<HtmlColorMap> LastSavedColorMaps
		{
			get
			{
				// Being constant true, only the theme-name comparison decides which branch runs.
				const bool DSC_KEEPS_CHANGES = true;

				string storedColorScheme;
				List<HtmlColorMap> currentColors;
				if (DSC_KEEPS_CHANGES && ActualName == DesignSystemCfgSettings.Instance.ActualThemeName)
				{
					storedColorScheme = DesignSystemCfgSettings.Instance.ColorScheme.Name ?? StoredColorSchemeName;
					currentColors = new List<HtmlColorMap>();
					if (DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors != null)
					{
						currentColors.AddRange(DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors.Select(x => x.Clone()));
					}
				}
				else
				{
					storedColorScheme = StoredColorSchemeName;
					currentColors = new List<HtmlColorMap>();
				}
				foreach (var storedColor in GetColorScheme(storedColorScheme).Colors)
				{
					if (currentColors.Find(x => x.Name == storedColor.Name) == null)
					{
						currentColors.Add(new HtmlColorMap(storedColor));
					}
				}
				return currentColors;
			}
		}

		#endregion Aux
	}
	#endregion Json root [Wizard-generated code]
}
