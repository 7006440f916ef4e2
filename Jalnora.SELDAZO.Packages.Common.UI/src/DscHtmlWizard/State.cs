/*
 * Holds the editing state of a design-system wizard: the chosen theme, its CSS, the colour scheme
 * and variant, the master page, the web layout set and the configurable items grouped for editing.
 * Most values are built lazily into fields and cleared when the theme, colour scheme or colour
 * variant changes, so the next read rebuilds them from the new selection. Setting DscTheme drives
 * the main flow. It resets caches and picks the master page, colour scheme and layout values,
 * preferring the saved global settings when the theme is the current one, then the theme's own
 * settings, then a fallback. It then raises ThemeChanged and possibly MasterPageChanged. Colour
 * edits go through SetColorMap, which stores a cloned colour map and pushes the new value to
 * dependent colours and to the colour items' defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils;
using LanviRa.Utils.Settings;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.DesignSystemOptions;
using D = LanviRa.Utils.DesignSystemOptions.Definitions;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public class State
	{
		BasePreviewProvider m_previewProvider;
		Jalnora.SELDAZO.Common.LayoutObject m_layoutObject;

		public MasterPageDescription MasterPageDescription;

		public Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfiguration.LayoutItems LayoutItems;

		public bool OverwriteMasterPage;
		public bool SetDefaultMasterPage;
		public bool SetDefaultTheme;
		public bool ResetStyle;
		public string OutMasterPageName;
		public string OutMasterPageDescription;

		/// <summary>
		/// Created on first read with the context model. The SampleObjectChanged handler clears the
		/// cached layout object so that LayoutObject rebuilds it from the new sample.
		/// </summary>
		public BasePreviewProvider PreviewProvider
		{
			get
			{
				if (m_previewProvider == null)
				{
					m_previewProvider = new BasePreviewProvider(Context.Model);
					m_previewProvider.ExportFile = DesignSystemCfg.Xpz;
					m_previewProvider.SampleProvider = new LayoutPreviewProvider(Context.Model) { ReadOnlyVariableInGeneral = false };
					m_previewProvider.SampleObjectChanged += (object a, EventArgs b) => { m_layoutObject = null; };
				}
				return m_previewProvider;
			}
		}

		List<StaticImage> m_images;

		/// <summary>
		/// Reading this goes through ItemsSizes, so it also triggers that property's one-time CSS
		/// initialization.
		/// </summary>
		public IEnumerable<SizableItem> ColorCfgItems
		{
			get => ItemsSizes.Where(x => x.CfgProperty is ColorCfgProperty);
		}

		/// <summary>
		/// Uses this state's CSS, theme and active option values.
		/// </summary>
		public void ApplyItemChanges(SizableItem item)
		{
			ApplyItemChanges(CSS, item, DscTheme, ActiveDesignSystemOptionsValues);
		}

		/// <summary>
		/// For each property the item sets, writes the value chosen for the active options into the
		/// CSS, then repeats the write for every selector synchronized with that property type. A
		/// synced selector of the same type gets a clone of the property with its own option value.
		/// One of another type gets a new property built from the item's default-value variable id,
		/// with the old, default and current values copied from the source, so both selectors show
		/// the same value. Every write uses the item's VariableId.
		/// </summary>
		public static void ApplyItemChanges(LanviRa.Utils.Preview.CSS css, SizableItem item, DscTheme dscTheme, List<Value> activeDsoValues)
		{
			foreach (var currentProp in item.CfgProperty.PropertiesToSet)
			{
				var optValue = currentProp.GetOptionValue(activeDsoValues);
				dscTheme.StyleObject.SetCssElementValue(css, item.SelectorType, item.SelectorId, item.VariableId, currentProp, optValue.Value);

				//Refrescar los elementos sincronizados
				foreach (var currentSK in item.SynchedSelectors(currentProp.Type))
				{
					CfgProperty prop;
					CfgProperty.DesignSystemOptionValue optValue2;
					if (currentSK.PropertyType == currentProp.Type)
					{
						prop = currentProp.Clone();
						optValue2 = prop.GetOptionValue(activeDsoValues);
					}
					else
					{
						prop = CfgProperty.Create(currentSK.PropertyType, item.DefaultValueVariableId);
						optValue2 = prop.GetOptionValue(activeDsoValues);
						optValue2.OldValue = optValue.OldValue;
						optValue2.DefaultValue = optValue.DefaultValue;
						optValue2.Value = optValue.Value;
					}
					dscTheme.StyleObject.SetCssElementValue(css, currentSK.SelectorType, currentSK.SelectorId, item.VariableId, prop, optValue2.Value);
				}
			}
		}

		/// <summary>
		/// Null when the sample provider is not a LayoutPreviewProvider.
		/// </summary>
		public LayoutPreviewProvider LayoutPreviewProvider { get => PreviewProvider?.SampleProvider as LayoutPreviewProvider; }

		/// <summary>
		/// Built from the object in the preview's content placeholder, cast to WebPanel, on first
		/// read. It is cached until the sample object changes.
		/// </summary>
		public Jalnora.SELDAZO.Common.LayoutObject LayoutObject
		{
			get
			{
				if (m_layoutObject == null)
				{
					if (PreviewProvider != null)
					{
						m_layoutObject = new Jalnora.SELDAZO.Common.LayoutObject((WebPanel)PreviewProvider.ObjectInContentPlaceHolder);
					}
				}
				return m_layoutObject;
			}
		}

		/// <summary>
		/// Built once from the configured images, each wrapped with the preview provider. It is not
		/// cleared when the theme changes.
		/// </summary>
		public List<StaticImage> Images
		{
			get
			{
				if (m_images == null)
				{
					m_images = new List<StaticImage>();
					foreach (var currentImage in DesignSystemCfg.Instance.Images)
						m_images.Add(new StaticImage(PreviewProvider, currentImage.Name, currentImage.Description));
				}
				return m_images;
			}
		}

		/// <summary>
		/// Compares by name with the globally selected theme. It reads the field directly, so it
		/// fails if no theme has been assigned yet.
		/// </summary>
		public bool ThemeIsCurrentTheme
		{
			get
			{
				return m_dscTheme.Name == DesignSystemCfgSettings.Instance.SelectedThemeName;
			}
		}

		/// <summary>
		/// True only when both the theme and the colour scheme match the saved global settings.
		/// </summary>
		public bool IsCurrentColorScheme
		{
			get
			{
				return ThemeIsCurrentTheme && string.Equals(SelectedColorScheme, DesignSystemCfgSettings.Instance.ColorScheme.Name);
			}
		}

		public event EventHandler ThemeChanged;

		DscTheme m_dscTheme;
		public DscTheme DscTheme
		{
			set
			{
				// The setter does nothing when the same theme object is assigned again.
				if (m_dscTheme != value)
				{
					m_dscTheme = value;
					// Clears the theme-dependent caches so the CSS, item groups, layout set and
					// scheme colours are rebuilt for the new theme.
					m_css = null;
					m_itemsgroups = null;
					m_webLayoutSet = null;
					m_selectedColorSchemeColors = null;
					ItemsSizesInitialized = false;

					ObjectHeader masterPage;
					// Master page order: the saved global selection when this is the current
					// theme, then the theme's own saved selection, then the theme's first master
					// page. DscSettings may still be null here, hence the null-conditional check.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedMasterPageName != null)
					{
						masterPage = m_dscTheme.GetMasterPage(DesignSystemCfgSettings.Instance.SelectedMasterPageName);
					}
					else if (m_dscTheme.DscSettings?.SelectedMasterPageName != null)
					{
						masterPage = m_dscTheme.GetMasterPage(m_dscTheme.DscSettings.SelectedMasterPageName);
					}
					else
					{
						masterPage = m_dscTheme.GetMasterPageAt(0);
					}

					// Ensures DscSettings exists so that the reads of its ColorScheme and
					// LayoutElements below can rely on it.
					if (m_dscTheme.DscSettings == null)
					{
						m_dscTheme.DscSettings = new DesignSystemConfigurationWizard();
						m_dscTheme.DscSettings.MasterPageDefaults = new List<MasterPageItemValue>();
						m_dscTheme.DscSettings.LayoutElements = new List<LayoutItem>();
					}

					// Colour scheme order: the global setting for the current theme, then the
					// theme's saved scheme, then its default, then its first scheme.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.ColorScheme.Name != null)
					{
						SelectedColorScheme = DesignSystemCfgSettings.Instance.ColorScheme.Name;
					}
					else if (m_dscTheme.DscSettings.ColorScheme.Name != null)
					{
						SelectedColorScheme = m_dscTheme.DscSettings.ColorScheme.Name;
					}
					else if (m_dscTheme.ActualDefaultColorSchemeName != null)
					{
						SelectedColorScheme = m_dscTheme.ActualDefaultColorSchemeName;
					}
					else
					{
						SelectedColorScheme = m_dscTheme.ActualColorSchemes[0].Name;
					}

					// The variant resets to Light on every theme change. UpdateColorDefaults must
					// run after SelectedColorScheme is set, because it loads the scheme's colours
					// and pushes them into the colour items.
					SelectedColorVariant = D.ColorVariant.Light;
					UpdateColorDefaults();
					PreviewProvider.StyleObject = m_dscTheme.StyleObject;

					// Cached settings are reset so they are read again after the new theme's
					// default UX is applied.
					K2BGeneralSettings.InstanceCache.ResetCache();
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings.InstanceCache.ResetCache();
					GarmeLin.GarroTix.GarroTixSettings.ResetCache(Context.Model);
					K2BGeneralSettings.DefaultUXConfiguration = m_dscTheme.DefaultUX;

					// LayoutItems is reset before saved layout values are applied. Saved names
					// without a definition are skipped.
					LayoutItems.Initialize();
					List<LayoutItem> layoutElements;
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.LayoutElements != null)
					{
						layoutElements = DesignSystemCfgSettings.Instance.LayoutElements;
					}
					else if (m_dscTheme.DscSettings.LayoutElements != null)
					{
						layoutElements = m_dscTheme.DscSettings.LayoutElements;
					}
					else
					{
						layoutElements = new List<LayoutItem>();
					}

					foreach (var currentLayoutElement in layoutElements)
					{
						var definition = LayoutItems.GetDefinition(currentLayoutElement.Name);
						if (definition != null)
							definition.ValueAsString = currentLayoutElement.DefaultOptionValue().Value;
					}

					// Every theme change forces the standard actions display layout to "InGrid".
					GarmeLin.GarroTix.GarroTixSettings.Instance.StandardActions.Display.Layout = "InGrid";

					// Raised before the master page is updated, so handlers see the new theme
					// while MasterPage may still hold the old value.
					ThemeChanged?.Invoke(this, EventArgs.Empty);

					// Master page item values are dropped only when the master page changes. The
					// MasterPage setter then raises MasterPageChanged. Item values are initialized
					// in both cases.
					if (!Equals(m_masterPage, masterPage))
					{
						m_masterPageItemsValues = null;
						MasterPage = masterPage;
					}
					Helpers.InitializeMasterPageItemValues(this);
				}
			}
			get
			{
				return m_dscTheme;
			}
		}

		/// <summary>
		/// Obtain the CSS object to edit.
		/// </summary>
		CSS m_css;
		/// <summary>
		/// Parsed from the theme style's CssText on first read and discarded on theme change. Edits
		/// accumulate in this one object.
		/// </summary>
		public CSS CSS
		{
			get
			{
				if (m_css == null)
					m_css = new CSS(DscTheme.StyleObject.CssText);
				return m_css;
			}
		}

		List<Value> m_activeDesignSystemOptionsValues;
		/// <summary>
		/// Depends only on SelectedColorVariant and is cleared when a valid variant change occurs.
		/// </summary>
		public List<Value> ActiveDesignSystemOptionsValues
		{
			get
			{
				if (m_activeDesignSystemOptionsValues == null)
				{
					ActiveOptions activeOptions = default(ActiveOptions);
					activeOptions.ColorVariant = SelectedColorVariant;
					m_activeDesignSystemOptionsValues = DesignSystemOptions.GetDesignSystemOptions(activeOptions);
				}
				return m_activeDesignSystemOptionsValues;
			}
		}

		List<ItemsGroup> m_itemsgroups;
		/// <summary>
		/// Built from the theme's item groups, cloning each item so that edits do not touch the
		/// theme's own items. For a colour item with a variable id, each option value's default is
		/// set to the selected colour that the scheme map holds for that value name.
		/// </summary>
		public IEnumerable<ItemsGroup> ItemsGroups
		{
			get
			{
				if (m_itemsgroups == null)
				{
					m_itemsgroups = new List<ItemsGroup>();


					foreach (var currentItemGroup in DscTheme.ActualItemsGroups())
					{
						var itemGroup = new ItemsGroup()
						{
							Category = currentItemGroup.Category,
							Title = currentItemGroup.Title,
						};
						foreach (var currentItem in currentItemGroup.SizableItems)
						{
							var item = currentItem.Clone();

							var colPro = item.CfgProperty as ColorCfgProperty;
							if (colPro != null)
							{
								var variableId = item.ActualVariableId();
								if (variableId != null)
								{
									var colorMap = GetColorMap(variableId);
									if (colorMap != null)
									{
										foreach (var currentProp in colPro.PropertiesToSet)
										{

											foreach (var currentOptionValue in currentProp.OptionValues)
											{
												currentProp.UpdateDefault(currentOptionValue.DesignSystemOptionValues, colorMap.GetColorState(currentOptionValue.ValueName).SelectedHtmlColor);
											}
										}
									}
								}
							}

							itemGroup.AddItem(item);
						}
						m_itemsgroups.Add(itemGroup);
					}
				}
				return m_itemsgroups;
			}
		}

		/// <summary>
		/// A lazy walk over the cached groups. Each call enumerates them again.
		/// </summary>
		IEnumerable<SizableItem> AllSizableItems()
		{
			foreach (var currentItemGroup in ItemsGroups)
			{
				foreach (var currentItem in currentItemGroup.SizableItems)
				{
					yield return currentItem;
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
		/// <summary>
		/// Raises MasterPageChanged only when the value differs by Equals.
		/// </summary>
		public ObjectHeader MasterPage
		{
			get => m_masterPage;
			set
			{
				if (!Equals(m_masterPage, value))
				{
					m_masterPage = value;
					var chg = MasterPageChanged;
					if (chg != null)
					{
						chg(this, EventArgs.Empty);
					}
				}
			}
		}

		WebLayoutSet m_webLayoutSet;
		public WebLayoutSet SelectedWebLayoutSet
		{
			// Fallback order: the saved global description for the current theme, then the theme's
			// saved description, then the set containing the responsive work-with layout object,
			// then the first set. The result is assigned through the setter so that its layout
			// property update runs.
			get
			{
				if (m_webLayoutSet == null)
				{
					WebLayoutSet webLayoutSet = null;
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription != null)
					{
						webLayoutSet = m_dscTheme.GetWebLayoutSet(DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription);
					}
					else if (m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription != null)
					{
						webLayoutSet = m_dscTheme.GetWebLayoutSet(m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription);
					}
					else
					{
						var wp = (WebPanel)GarmeLin.GarroTix.GarroTixSettings.Instance.Layout.ResponsiveWorkWithLayout;
						if (wp != null)
							webLayoutSet = m_dscTheme.GetWebLayoutSetWithObject(wp.QualifiedNameString);
					}

					//Tomar por defecto el primero
					if (webLayoutSet == null)
						webLayoutSet = DscTheme.GetWebLayoutSet(0);

					SelectedWebLayoutSet = webLayoutSet;
				}
				return m_webLayoutSet;
			}
			set
			{
				// When a different, non-null set is chosen, the object of its first web layout
				// becomes the layout property value if it is not already.
				if (m_webLayoutSet != value)
				{
					m_webLayoutSet = value;

					if (m_webLayoutSet != null)
					{
						WebPanel wp = (WebPanel)m_webLayoutSet.GetLayoutObject(Context.Model, m_webLayoutSet.WebLayouts[0]);
						if (wp != null && PropertyHelpers.GetLayoutPropertyValue(wp) != wp)
						{
							PropertyHelpers.SetLayoutPropertyValue(wp);
						}
					}
				}
			}
		}

		string m_selectedColorScheme;
		public string SelectedColorScheme
		{
			get
			{
				return m_selectedColorScheme;
			}
			set
			{
				if (m_selectedColorScheme != value)
				{
					// Clearing the colour cache makes SelectedColorSchemeColors reload for the new
					// scheme.
					m_selectedColorScheme = value;
					m_selectedColorSchemeColors = null;
				}
			}
		}



		string m_selectedColorVariant;
		public string SelectedColorVariant
		{
			get
			{
				return m_selectedColorVariant;
			}
			set
			{
				if (m_selectedColorVariant != value)
				{
					// Invalid variants are ignored without error. A valid change clears the active
					// option values so that they are recomputed.
					if (D.ColorVariant.IsValidColorVariant(value))
					{
						m_selectedColorVariant = value;
						m_activeDesignSystemOptionsValues = null;
					}
				}
			}
		}

		List<MasterPageItemValue> m_masterPageItemsValues;
		public List<MasterPageItemValue> MasterPageItemsValues
		{
			get
			{
				// For a non-current theme with saved defaults, clones of the theme's defaults are
				// used. Otherwise clones of the global defaults are used, or an empty list if
				// there are none. Cloning keeps wizard edits off the source lists.
				if (m_masterPageItemsValues == null)
				{
					m_masterPageItemsValues = new List<MasterPageItemValue>();

					if (!ThemeIsCurrentTheme)
					{
						if (DscTheme.DscSettings?.MasterPageDefaults != null && DscTheme.DscSettings.MasterPageDefaults.Count > 0)
						{
							m_masterPageItemsValues.AddRange(DscTheme.DscSettings.MasterPageDefaults.Select(x => (MasterPageItemValue)x.Clone()));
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

		/// <summary>
		/// Loaded for the theme's actual name and the selected scheme. SetColorMap and
		/// UpdateColorReferences replace entries in this dictionary.
		/// </summary>
		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors
		{
			get
			{
				if (m_selectedColorSchemeColors == null)
				{
					m_selectedColorSchemeColors = DscTheme.SelectedColorSchemeColors(m_dscTheme.ActualName, SelectedColorScheme);
				}
				return m_selectedColorSchemeColors;
			}
		}

		public bool ItemsSizesInitialized { get; private set; } = false;

		public IEnumerable<SizableItem> ItemsSizes
		{
			get
			{
				// Runs once per theme. For a non-current theme whose Name differs from ActualName,
				// it writes every item's value for the active options into the CSS, so that values
				// that were never saved still appear.
				if (!ItemsSizesInitialized)
				{
					ItemsSizesInitialized = true;

					if (!ThemeIsCurrentTheme && m_dscTheme.Name != m_dscTheme.ActualName)
					{
						//cargar los valores que no estan grabados
						foreach (var currentSizableItem in AllSizableItems())
						{
							foreach (var currentProp in currentSizableItem.CfgProperty.PropertiesToSet)
							{
								CSS.SetElementValue(currentSizableItem.SelectorType, currentSizableItem.SelectorId, currentSizableItem.VariableId, currentProp,
									currentProp.GetOptionValue(ActiveDesignSystemOptionsValues).Value);
							}
						}
					}
				}
				return AllSizableItems();
			}
		}

		/// <summary>
		/// Unknown names return HtmlColorMap.Empty, not a missing-key error.
		/// </summary>
		public HtmlColorMap GetColorMap(string colorName)
		{
			if (!SelectedColorSchemeColors.ContainsKey(colorName))
				return HtmlColorMap.Empty;
			return SelectedColorSchemeColors[colorName];
		}

		/// <summary>
		/// Applies to the current variant. The change result is discarded.
		/// </summary>
		public void SetColorMap(string colorName, string value)
		{
			HtmlColorMap colorMap = GetColorMap(colorName);
			if (colorMap != null)
				SetColorMap(colorMap, SelectedColorVariant, value);
		}

		public bool SetColorMap(HtmlColorMap colorMap, string colorVariant, string value)
		{
			// Cloning leaves the previous map object untouched. Returns true when any item or
			// dependent colour was updated.
			colorMap = colorMap.Clone();
			colorMap.SetSelectedValue(colorVariant, value);
			SelectedColorSchemeColors[colorMap.Name] = colorMap;
			return UpdateColorReferences(colorMap, colorVariant);
		}

		public void UpdateColorDefaults()
		{
			UpdateColorDefaults(SelectedColorVariant);
		}
		public void UpdateColorDefaults(string colorVariant)
		{
			//Update colors for standar and custom colors
			foreach (var colorMap in new List<HtmlColorMap>(SelectedColorSchemeColors.Values))
			{
				UpdateColorReferences(colorMap, colorVariant);
			}
		}

		/// <summary>
		/// Example: if "Primary" becomes X and another colour's state for this variant names
		/// "Primary" as its default colour, that colour's default becomes X. Its selected value
		/// also becomes X only if it was still on its default. Items referencing it are then
		/// updated. Only this single level of dependents is followed.
		/// </summary>
		bool UpdateColorReferences(HtmlColorMap colorMap, string colorVariant)
		{
			string colorName = colorMap.Name;

			List<Value> designValues = DesignSystemOptions.GetDesignSystemOptions(colorVariant);
			HtmlColorMap.ColorState selectedColorState = colorMap.GetColorState(colorVariant);
			bool isDcafaultColor = UpdateReferencesByColorVariableId(colorName, selectedColorState.SelectedHtmlColor, designValues);

			List<HtmlColorMap> list = new List<HtmlColorMap>();
			// The query is lazy, so it is collected into a list before any dictionary entry is
			// replaced.
			var colorMaps = SelectedColorSchemeColors.Values.Where(e => Strings.EqualsIgnoreCase(e.GetColorState(colorVariant).DefaultColorName, colorName));
			foreach (var currentColorMap in colorMaps)
			{
				var cm = currentColorMap.Clone();
				HtmlColorMap.ColorState cs = cm.GetColorState(colorVariant);
				if (cs.IsDefaultColor)
				{
					cs.SetSelectedValue(selectedColorState.SelectedHtmlColor);
				}
				cs.SetDefaultValue(selectedColorState.SelectedHtmlColor);
				list.Add(cm);
			}
			isDcafaultColor = isDcafaultColor || list.Any();

			//Acutalizar las referencias en la lista
			foreach (var cm in list)
			{
				SelectedColorSchemeColors[cm.Name] = cm;
				// Dependents are given their own selected value, which is the source colour's
				// value when they were on their default.
				UpdateReferencesByColorVariableId(cm.Name, cm.GetColorState(colorVariant).SelectedHtmlColor, designValues);
			}
			return isDcafaultColor;
		}

		/// <summary>
		/// Items whose default-value variable id matches get a new default. Items whose own
		/// variable id matches are reset to the value. Returns true if any item matched.
		/// </summary>
		bool UpdateReferencesByColorVariableId(string colorVariableId, string colorValue, List<Value> designSystemOptions)
		{

			bool updated = false;
			//Standard variables colors
			foreach (var currentSizableItem in ColorCfgItems.Where(x => Strings.EqualsIgnoreCase(x.DefaultValueVariableId, colorVariableId)))
			{
				currentSizableItem.CfgProperty.UpdateDefault(designSystemOptions, colorValue);
				updated = true;
			}
			//Base variables colors
			foreach (var currentSizableItem in ColorCfgItems.Where(x => Strings.EqualsIgnoreCase(x.VariableId, colorVariableId)))
			{
				currentSizableItem.CfgProperty.Reset(designSystemOptions, colorValue);
				updated = true;
			}

			return updated;
		}

		/// <summary>
		/// True when rows-per-page has a non-blank value. Setting true writes the fixed list
		/// "10,20,50,100,200", and setting false clears it.
		/// </summary>
		public bool showRowsPerPage
		{
			get
			{
				return !string.IsNullOrWhiteSpace(LayoutItems.rowsPerPage.Value);
			}
			set
			{
				if (value)
					LayoutItems.rowsPerPage.Value = "10,20,50,100,200";
				else
					LayoutItems.rowsPerPage.Value = string.Empty;
			}
		}

		/// <summary>
		/// A theme must be assigned before most members are used, because many getters read
		/// DscTheme, and its setter initializes LayoutItems created here.
		/// </summary>
		public State()
		{
			MasterPageDescription = MasterPageDescription.Instance;
			LayoutItems = new Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfiguration.LayoutItems();
		}
	}
}
