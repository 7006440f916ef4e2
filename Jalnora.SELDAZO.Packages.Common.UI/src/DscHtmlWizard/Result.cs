/*
 * Holds the selection state that the style and layout editing code works on: a DscTheme, master
 * page, color scheme and web layout set, plus editable style items derived from the theme.
 * Assigning DscTheme is the central step. It clears the theme-bound caches, picks a master page,
 * color scheme and layout item values, resets several settings caches, and raises ThemeChanged
 * and, if the master page changed, MasterPageChanged. Most other properties are lazy caches built
 * on first read from DscTheme, SelectedColorScheme or PreviewProvider, so DscTheme must be
 * assigned before they are read. ApplyItemChanges writes an edited item back into a CSS object,
 * including the item's synched selectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using LanviRa.Utils.Preview;
using LanviRa.Utils.DesignSystemCfg;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Settings;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfiguration;
using LanviRa.Utils.ImportExport;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class Result
	{
		/// <summary>
		/// create a new instance of the result
		/// </summary>
		public Result()
		{
			// No theme is set here, so any member that reads DscTheme or ThemeIsCurrentTheme will
			// throw until DscTheme is assigned.
			LayoutItems = new LayoutItems();
			MasterPageDescription = MasterPageDescription.Instance;
		}

		/// <summary>
		/// Created on first read of PreviewProvider and never set back to null, so the null checks
		/// in LayoutPreviewProvider and LayoutObject pass once it exists.
		/// </summary>
		LanviRaPreviewProvider m_previewProvider;
		public LanviRaPreviewProvider PreviewProvider
		{
			get
			{
				if (m_previewProvider == null)
				{
					m_previewProvider = new LanviRaPreviewProvider(LanviRa.Utils.Context.Model);
					m_previewProvider.ExportFile = DesignSystemCfg.Xpz;
					m_previewProvider.SampleProvider = new LayoutPreviewProvider(LanviRa.Utils.Context.Model)
					{
						ReadOnlyVariableInGeneral = false
					};
					// Dropping the cached layout object makes LayoutObject wrap the new sample
					// object on its next read.
					m_previewProvider.SampleObjectChanged += delegate(object sender, EventArgs e) { m_layoutObject = null; };
				}
				return m_previewProvider;
			}
		}

		public IEnumerable<SizableItem> ColorCfgItems
		{
			get
			{
				// Reading this goes through ItemsSizes, so the first read after a theme change may
				// also write item values into CSS.
				return ItemsSizes.Where(x => x.CfgProperty is ColorCfgProperty);
			}
		}

		public SizableItem GetColorCfgProperty(CssSelectorTypes selectorType, string selectorId, string gxPropertyName)
		{
			// All three keys must match. The result is null when no color item matches.
			return ColorCfgItems.FirstOrDefault(x =>
				x.SelectorType == selectorType && 
				x.SelectorId == selectorId && 
				x.CfgProperty.GxPropertyName == gxPropertyName
			);
		}

		/// <summary>
		/// Update cfgProperty with new cfgProperty
		/// </summary>
		public void ApplyItemChanges(SizableItem item)
		{
			// Uses the cached CSS, which is parsed from the theme's CssText on first use, so
			// changes accumulate in that one object until the theme changes.
			ApplyItemChanges(CSS, item);
		}

		public void ApplyItemChanges(CSS css, SizableItem item)
		{
			// Each property in PropertiesToSet is written to the item's own selector first, then
			// to every selector synched with it for that property type.
			foreach (CfgProperty cfg in item.CfgProperty.PropertiesToSet)
			{
				DscTheme.StyleObject.SetCssElementValue(css, item.SelectorType, item.SelectorId, item.VariableId, cfg);
				foreach (SynchedSelector ss in item.SynchedSelectors(cfg.Type))
				{
					// A synched selector of the same type can take the same property object
					// unchanged.
					if (ss.PropertyType == cfg.Type)
					{
						DscTheme.StyleObject.SetCssElementValue(css, ss.SelectorType, ss.SelectorId, item.VariableId, cfg);
					}
					else
					{
						// For a synched selector of another type, item.Type is switched so
						// CfgProperty.Create builds a property of that type, which then gets the
						// item's old and new values. The type is restored before the write, so
						// later loop passes still see the original type.
						CfgPropertyTypes origType = item.Type;
						item.Type = ss.PropertyType;
						CfgProperty cfg2 = CfgProperty.Create(item);
						cfg2.OldValue = item.OldValue;
						cfg2.Value = item.Value;
						item.Type = origType;
						DscTheme.StyleObject.SetCssElementValue(css, ss.SelectorType, ss.SelectorId, item.VariableId, cfg2);
					}
				}
			}
		}

		public LayoutPreviewProvider LayoutPreviewProvider
		{
			get {
				// The 'as' cast yields null if SampleProvider holds any other provider type.
				return PreviewProvider?.SampleProvider as LayoutPreviewProvider; 
			}
		}
  
		LayoutObject m_layoutObject;

		public LayoutObject LayoutObject
		{
      get	{
        // Rebuilt lazily after SampleObjectChanged clears the field. The explicit cast throws if
        // the object in the content placeholder is not a WebPanel.
        if (m_layoutObject == null && PreviewProvider != null) m_layoutObject = new LayoutObject((WebPanel)PreviewProvider.ObjectInContentPlaceHolder);
        return m_layoutObject; 
      }
    }


		List<StaticImage> m_images;
		public List<StaticImage> Images
		{
			get
			{
				// Built once from the shared DesignSystemCfg images. Theme changes do not clear
				// this list.
				if (m_images == null)
				{
					m_images = new List<StaticImage>();
					foreach (Image image in LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Instance.Images)
					{
						m_images.Add(new StaticImage(PreviewProvider, image.Name, image.Description));
					}
				}
				return m_images;
			}
		}

		public MasterPageDescription MasterPageDescription;

		public event EventHandler ThemeChanged;

		LanviRa.Utils.DesignSystemCfg.DscTheme m_dscTheme;
		public DscTheme DscTheme
		{
			get
			{
				return m_dscTheme;
			}
			set
			{
				ObjectHeader selectedMasterPage;
				// Assigning the same theme again does nothing at all, including raising no events.
				if (m_dscTheme != value)
				{
					// The cached CSS, item groups, web layout set and ItemsSizes flag are cleared
					// so they rebuild from the new theme. The master page is then chosen in
					// priority order: global settings when this is the current theme, then the
					// theme's own DscSettings, then the previous master page if the theme has it,
					// then the theme's first one.
					m_dscTheme = value;
					m_css = null;
					m_itemsgroups = null;
					m_webLayoutSet = null;
					ItemsSizesInitialized = false;

					// Update the selected master page in the new theme (it may not exist, in which case we keep the previous one)
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedMasterPageName != null)
						selectedMasterPage = m_dscTheme.GetMasterPage(DesignSystemCfgSettings.Instance.SelectedMasterPageName);
					else if (m_dscTheme.DscSettings?.SelectedMasterPageName != null)
						selectedMasterPage = m_dscTheme.GetMasterPage(m_dscTheme.DscSettings.SelectedMasterPageName);
					else if (m_dscTheme.HasMasterPage(MasterPage))
						selectedMasterPage = MasterPage;
					else
						selectedMasterPage = m_dscTheme.GetMasterPageAt(0);

					// The null-safe reads above run before this, so a theme without DscSettings
					// still gets a master page choice, and later readers find non-null settings
					// and lists.
					if (m_dscTheme.DscSettings == null)
					{
						m_dscTheme.DscSettings = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard();
						m_dscTheme.DscSettings.MasterPageDefaults = new List<MasterPageItemValue>();
						m_dscTheme.DscSettings.LayoutElements = new List<LayoutItem>();
					}

					// Same priority as the master page, falling back to the default scheme and
					// then the first scheme. SetSelectedColorScheme runs unconditionally, so every
					// theme change clears the colors cache and raises ColorSchemeChanged.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.ColorScheme.Name != null)
						SetSelectedColorScheme(DesignSystemCfgSettings.Instance.ColorScheme.Name);
					else if (m_dscTheme.DscSettings?.ColorScheme.Name != null)
						SetSelectedColorScheme(m_dscTheme.DscSettings.ColorScheme.Name);
					else if (m_dscTheme.ActualDefaultColorSchemeName != null)
						SetSelectedColorScheme(m_dscTheme.ActualDefaultColorSchemeName);
					else
						SetSelectedColorScheme(m_dscTheme.ActualColorSchemes[0].Name);

					// Reading PreviewProvider here creates it if it does not exist yet.
					PreviewProvider.StyleObject = DscTheme.StyleObject;

					K2BGeneralSettings.InstanceCache.ResetCache();
					WebPanelDesignerSettings.InstanceCache.ResetCache();
					GarroTixSettings.InstanceCache.ResetCache();
					K2BGeneralSettings.DefaultUXConfiguration = m_dscTheme.DefaultUX;

					// LayoutItems are reset to their definitions before stored values are applied.
					// Stored values whose names have no definition are skipped.
					LayoutItems.Initialize();

					List<LayoutItem> layoutElements;
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.LayoutElements != null)
						layoutElements = DesignSystemCfgSettings.Instance.LayoutElements;
					else if (m_dscTheme.DscSettings?.LayoutElements != null)
						layoutElements = m_dscTheme.DscSettings.LayoutElements;
					else
						layoutElements = new List<LayoutItem>();

					foreach (LayoutItem bt in layoutElements)
					{
						LayoutItemDefinition tmp = LayoutItems.GetDefinition(bt.Name);
						if (tmp != null)
						tmp.ValueAsString = bt.Value;
					}
					// Every theme change overwrites this GarroTix display setting with "InGrid".
					GarroTixSettings.Instance.StandardActions.Display.Layout = "InGrid";

					// Raised before the master page update, so handlers see the new theme with the
					// old MasterPage.
					if (ThemeChanged != null)
						ThemeChanged(this, EventArgs.Empty);

					// The master page item values are cleared only when the master page actually
					// changes. Assigning MasterPage then raises MasterPageChanged.
					if (m_masterPage != selectedMasterPage)
					{
						m_masterPageItemsValues = null;
						MasterPage = selectedMasterPage;
					}
				}
			}
		}

		LanviRa.Utils.Preview.CSS m_css;
		public LanviRa.Utils.Preview.CSS CSS
		{
			get
			{
				// Parsed from the theme's style text on first read and discarded on each theme
				// change.
				if (m_css == null) m_css = new LanviRa.Utils.Preview.CSS(DscTheme.StyleObject.CssText);
				return m_css;
			}
		}


		List<ItemsGroup> m_itemsgroups;
		public IEnumerable<ItemsGroup> ItemsGroups
		{
			get
			{
				// Groups and items are copied and cloned, so edits never touch the theme's own
				// items. The cache is kept until the theme changes; changing SelectedColorScheme
				// alone does not rebuild it.
				if (m_itemsgroups == null)
				{
					m_itemsgroups = new List<ItemsGroup>();

					foreach (ItemsGroup originalGroup in DscTheme.ActualItemsGroups)
					{
						ItemsGroup group = new ItemsGroup() 
							{ Category = originalGroup.Category, 
							Title = originalGroup.Title,
							SizableItems = new List<SizableItem>()
						};

						foreach (SizableItem originalItem in originalGroup.SizableItems)
						{
							SizableItem item = originalItem.Clone();
							ColorCfgProperty colorCfg;
							// Color items bound to a variable take their value and default from
							// the selected scheme. Items whose variable has no entry in the scheme
							// are dropped from the group.
							if ((colorCfg = item.CfgProperty as ColorCfgProperty) != null && item.ActualVariableId != null)
							{
								HtmlColorMap map = GetColorMap(item.ActualVariableId);
								if (!map.IsEmpty)
								{
									colorCfg.Value = map.SelectedHtmlColor;
									colorCfg.DefaultValue = colorCfg.Value;
								}
								else
									continue;
							}
							group.SizableItems.Add(item);
						}
						m_itemsgroups.Add(group);
					}
				}
				return m_itemsgroups;
			}
		}

		IEnumerable<SizableItem> AllSizableItems()
		{
			// Lazy iterator: each enumeration walks ItemsGroups again, so it reflects a rebuilt
			// cache.
			foreach (ItemsGroup group in ItemsGroups)
			{
				foreach (SizableItem sizableItem in group.SizableItems)
				{
					yield return sizableItem;
				}
			}
		}


		public IEnumerable<string> AvailableFonts
		{
			get
			{
				return DscTheme.StyleObject.StyleFonts;
			}
		}

		public event EventHandler MasterPageChanged;

		ObjectHeader m_masterPage;
		public ObjectHeader MasterPage
		{
			get
			{
				return m_masterPage;
			}
			set
			{
				// MasterPageChanged is raised only on an actual change.
				if (m_masterPage != value)
				{
					m_masterPage = value;
					if (MasterPageChanged != null)
						MasterPageChanged(this, EventArgs.Empty);
				}
			}
		}

		WebLayoutSet m_webLayoutSet;
		public WebLayoutSet SelectedWebLayoutSet
		{
			get
			{
				// Lookup priority: global settings when this is the current theme, then the
				// theme's DscSettings, then the theme's set containing the GarroTix responsive
				// work-with layout object, and finally the theme's first set.
				if (m_webLayoutSet == null)
				{
					WebLayoutSet webLayoutSet = null;

					//Check if we are in a design system configuration.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription != null)
					{
						//Get it from the General Settings.
						webLayoutSet = m_dscTheme.GetWebLayoutSet(DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription);
					}
					else if (m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription != null)
					{
						//Get it from the DscTheme.
						webLayoutSet = m_dscTheme.GetWebLayoutSet(m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription);
					}
					else
					{
						WebPanel webPanel = GarmeLin.GarroTix.GarroTixSettings.Instance.Layout?.ResponsiveWorkWithLayout;
						if (webPanel != null)
							webLayoutSet = m_dscTheme.GetWebLayoutSetWithObject(webPanel.QualifiedNameString);
					}

					if (webLayoutSet == null)
						webLayoutSet = DscTheme.GetWebLayoutSet(0);

					// Assigning through the setter makes its layout property update run on first
					// read too.
					SelectedWebLayoutSet = webLayoutSet;
				}

				return m_webLayoutSet;
			}
			set
			{
				if (m_webLayoutSet != value)
				{
					m_webLayoutSet = value;
					if (m_webLayoutSet != null)
					{
						// The first web layout of the set is applied through PropertyHelpers, but
						// only when the layout property does not already hold that panel.
						WebPanel webPanel = m_webLayoutSet.GetLayoutObject(Context.Model, m_webLayoutSet.WebLayouts[0]);
						if (webPanel != null)
							if (PropertyHelpers.GetLayoutPropertyValue(webPanel) != webPanel) PropertyHelpers.SetLayoutPropertyValue(webPanel);
					}
				}
			}
		}

		public event EventHandler ColorSchemeChanged;

		string m_selectedColorScheme;
		public string SelectedColorScheme
		{
			get
			{
				return m_selectedColorScheme;
			}
			set
			{	
				//if the new value it´s the same, doesn´t update.
				if (m_selectedColorScheme == value)
					return;

				SetSelectedColorScheme(value);
			}
		}

		private void SetSelectedColorScheme(string value)
		{
			// Clearing the colors map makes the next SelectedColorSchemeColors read load the new
			// scheme.
			m_selectedColorScheme = value;
			m_selectedColorSchemeColors = null;

			if (ColorSchemeChanged != null)
				ColorSchemeChanged(this, EventArgs.Empty);
		}

		List<MasterPageItemValue> m_masterPageItemsValues;
		public List<MasterPageItemValue> MasterPageItemsValues
		{
			get
			{
				if (m_masterPageItemsValues == null)
				{
					m_masterPageItemsValues = new List<MasterPageItemValue>();
					// For a theme other than the current one, its own non-empty MasterPageDefaults
					// win. Otherwise the global defaults are used. Values are cloned, so edits
					// here do not change either source.
					if (!ThemeIsCurrentTheme)
					{
						if (DscTheme.DscSettings?.MasterPageDefaults != null && DscTheme.DscSettings.MasterPageDefaults.Count > 0)
						{
							m_masterPageItemsValues.AddRange(DscTheme.DscSettings.MasterPageDefaults.Select(x => (MasterPageItemValue) x.Clone()));
							return m_masterPageItemsValues;
						}

					}

					if (DesignSystemCfgSettings.Instance.MasterPageDefaults != null)
						m_masterPageItemsValues.AddRange(DesignSystemCfgSettings.Instance.MasterPageDefaults.Select(x => (MasterPageItemValue)x.Clone()));
				}

				return m_masterPageItemsValues;
			}
		}

		Dictionary<string, HtmlColorMap> m_selectedColorSchemeColors;
		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors
		{
			get
			{
				if (m_selectedColorSchemeColors == null)
				{
					// Looked up by the theme's ActualName and the selected scheme name. Rebuilt
					// after each scheme change.
					m_selectedColorSchemeColors = DscTheme.SelectedColorSchemeColors(m_dscTheme.ActualName, SelectedColorScheme);
				}
				return m_selectedColorSchemeColors;
			}
		}

		bool m_ItemsSizesInitialized;
		public bool ItemsSizesInitialized
		{
			get
			{
				return m_ItemsSizesInitialized;
			}
			private set
			{
				m_ItemsSizesInitialized = value;
			}
		}

		public IEnumerable<SizableItem> ItemsSizes
		{
			get
			{

				// The flag is set before the writes, so this runs once per theme. Only a theme
				// that is not current and whose Name differs from ActualName gets every item's
				// properties written into CSS.
				if (!ItemsSizesInitialized)
				{
					ItemsSizesInitialized = true;
					if (!ThemeIsCurrentTheme)
					{
						if (m_dscTheme.Name != m_dscTheme.ActualName)
						{
							foreach (SizableItem item in AllSizableItems())
							{
								foreach (CfgProperty cfg in item.CfgProperty.PropertiesToSet)
								{
									CSS.SetElementValue(item.SelectorType, item.SelectorId, item.VariableId, cfg);
								}
							}
						}
					}
				}
				return AllSizableItems();
			}
		}

		public HtmlColorMap GetColorMap(string colorName)
		{
			// A missing name yields HtmlColorMap.Empty rather than throwing. ItemsGroups relies on
			// this by checking IsEmpty.
			if (!SelectedColorSchemeColors.ContainsKey(colorName))
				return HtmlColorMap.Empty;

			return SelectedColorSchemeColors[colorName];
		}

		public LayoutItems LayoutItems;

		public bool IsCurrentColorScheme
		{
			get
			{
				// True only when both the theme and the selected scheme match the global settings.
				return ThemeIsCurrentTheme && string.Equals(SelectedColorScheme, DesignSystemCfgSettings.Instance.ColorScheme.Name);
			}
		}
		public bool ThemeIsCurrentTheme
		{
			get
			{
				// Compares Name, not ActualName, with the globally selected theme name.
				return m_dscTheme.Name == DesignSystemCfgSettings.Instance.SelectedThemeName;
			}
		}

		public bool showRowsPerPage
		{
			get
			{
				// Visible when the rows-per-page value is not blank. Setting true replaces any
				// existing value with the fixed list "10,20,50,100,200", and setting false empties
				// it.
				return !string.IsNullOrWhiteSpace(LayoutItems.rowsPerPage.Value);
			}
			set
			{
				if (!value)
				{
					LayoutItems.rowsPerPage.Value = string.Empty;
					return;
				}
				LayoutItems.rowsPerPage.Value = "10,20,50,100,200";
			}

		}

		public string OutMasterPageName = null;
		public string OutMasterPageDescription = null;

		public bool OverwriteMasterPage = false;

		public bool SetDefaultMasterPage = false;
		public bool SetDefaultTheme = false;
	}
}
