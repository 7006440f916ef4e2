/*
 * Holds the editing state of a design-system configuration wizard for one model: the chosen theme,
 * its master page, web layout set, color scheme, base color and color variant, plus caches derived
 * from them. Assigning DscTheme is the main entry point: it clears the theme-dependent caches,
 * resolves each setting from the saved global settings when the theme is the current one, then
 * from the theme's own settings, then from a fallback, and raises ThemeChanged and
 * MasterPageChanged. Most other members are lazy caches built on first read and reset to null when
 * an input they depend on changes. Color edits go through SetColorMap into UpdateColorReferences,
 * which replaces maps in SelectedColorSchemeColors and pushes new values to sizable items and to
 * maps that default to the edited color.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using Utils = LanviRa.Utils;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	/// <summary>
	/// DscTheme must be assigned before reading CSS, ItemsGroups, ThemeIsCurrentTheme or the color
	/// members, because they read m_dscTheme without a null check.
	/// </summary>
	public class State
	{
		/// <summary>
		/// Passed to the preview providers and used as the key for every settings lookup and cache
		/// reset.
		/// </summary>
		readonly KBModel Model;
		public State(KBModel model) { this.Model = model; }
		public MasterPageDescription MasterPageDescription = MasterPageDescription.Instance;

		BasePreviewProvider m_previewProvider;
		/// <summary>
		/// Built once on first read and reused afterwards; the theme setter later swaps only its
		/// StyleObject, and the base color setters push their values into it.
		/// </summary>
		public BasePreviewProvider PreviewProvider
		{
			get
			{
				if (m_previewProvider == null)
				{
					m_previewProvider = new BasePreviewProvider(Model)
					{
						ExportFile = DesignSystemCfg.Xpz,
						SampleProvider = new LayoutPreviewProvider(Model)
						{
							ReadOnlyVariableInGeneral = false,
						},
					};
					// A new sample object makes the cached LayoutObject stale, so it is dropped
					// and rebuilt on the next read of LayoutObject.
					m_previewProvider.SampleObjectChanged += (a, b) =>
					{
						m_layoutObject = null;
					};
				}
				return m_previewProvider;
			}
		}

		/// <summary>
		/// Reading this runs ItemsSizes, so the first read after a theme change may also write item
		/// values into CSS.
		/// </summary>
		public IEnumerable<SizableItem> ColorCfgItems => ItemsSizes.Where(x => x.CfgProperty is ColorCfgProperty);

		/// <summary>
		/// Uses the current CSS, theme and active option values, so it reflects whatever
		/// SelectedColorVariant and SelectedBaseColor hold at call time.
		/// </summary>
		public void ApplyItemChanges(SizableItem item)
		{
			ApplyItemChanges(this.CSS, item, this.DscTheme, this.ActiveDesignSystemOptionsValues);
		}

		/// <summary>
		/// For each property the item sets, resolves its value for the given options, writes it to
		/// the item's own selector, and then writes the same value to every selector kept in sync
		/// with the item.
		/// </summary>
		public static void ApplyItemChanges(CSS css, SizableItem item, DscTheme dscTheme, List<DesignSystemOptions.Value> activeDsoValues)
		{
			foreach (CfgProperty property in item.CfgProperty.PropertiesToSet)
			{
				DesignSystemConfigurationPropertyValueVariant designSystemConfigurationCfgPropertyValue = property.GetOptionValue(activeDsoValues);
				dscTheme.StyleObject.SetCssElementValue(css, item.SelectorType, item.SelectorId, item.VariableId, property, designSystemConfigurationCfgPropertyValue.Value);

				foreach (SynchedSelector synchedSelector in item.SynchedSelectors(property.Type))
				{
					CfgProperty otherProperty;
					DesignSystemConfigurationPropertyValueVariant otherDesignSystemConfigurationCfgPropertyValue;
					// A synced selector of the same property type gets a clone of the property,
					// which resolves its own value for the same options.
					if (synchedSelector.PropertyType == property.Type)
					{
						otherProperty = property.Clone();
						otherDesignSystemConfigurationCfgPropertyValue = otherProperty.GetOptionValue(activeDsoValues);
					}
					else
					{
						// A synced selector of another property type gets a new property created
						// with the item's default variable id, then takes the old, default and
						// current values of the source so both selectors end up with the same
						// value.
						otherProperty = CfgProperty.Create(synchedSelector.PropertyType, item.DefaultValueVariableId);
						otherDesignSystemConfigurationCfgPropertyValue = otherProperty.GetOptionValue(activeDsoValues);
						otherDesignSystemConfigurationCfgPropertyValue.OldValue = designSystemConfigurationCfgPropertyValue.OldValue;
						otherDesignSystemConfigurationCfgPropertyValue.DefaultValue = designSystemConfigurationCfgPropertyValue.DefaultValue;
						otherDesignSystemConfigurationCfgPropertyValue.Value = designSystemConfigurationCfgPropertyValue.Value;
					}
					dscTheme.StyleObject.SetCssElementValue(css, synchedSelector.SelectorType, synchedSelector.SelectorId, item.VariableId, otherProperty, otherDesignSystemConfigurationCfgPropertyValue.Value);
				}
			}
		}

		/// <summary>
		/// Null when the sample provider is not a LayoutPreviewProvider.
		/// </summary>
		public LayoutPreviewProvider LayoutPreviewProvider => this.PreviewProvider?.SampleProvider as LayoutPreviewProvider;

		Jalnora.SELDAZO.Common.LayoutObject m_layoutObject;
		/// <summary>
		/// Wraps the preview provider's object in the content placeholder; rebuilt lazily after
		/// SampleObjectChanged clears it.
		/// </summary>
		public Jalnora.SELDAZO.Common.LayoutObject LayoutObject
		{
			get
			{
				if (m_layoutObject == null && this.PreviewProvider != null)
				{
					m_layoutObject = new Jalnora.SELDAZO.Common.LayoutObject(this.PreviewProvider.ObjectInContentPlaceHolder);
				}
				return m_layoutObject;
			}
		}

		List<StaticImage> m_images;
		/// <summary>
		/// Filled once from the configured image list and never reset, so a theme change keeps the
		/// same images.
		/// </summary>
		public List<StaticImage> Images
		{
			get
			{
				if (m_images == null)
				{
					m_images = new List<StaticImage>();
					foreach (Utils.DesignSystemCfg.Image image in DesignSystemCfg.Instance.Images)
					{
						m_images.Add(new StaticImage(this.PreviewProvider, image.Name, image.Description));
					}
				}
				return m_images;
			}
		}

		/// <summary>
		/// Compares by Name, not by ActualName, against the theme name stored in the global
		/// settings.
		/// </summary>
		public bool ThemeIsCurrentTheme => m_dscTheme.Name == DesignSystemCfgSettings.Instance.SelectedThemeName;

		/// <summary>
		/// True only when the theme is the current one and the selected scheme name equals the
		/// saved one, compared with ordinal string equality.
		/// </summary>
		public bool IsCurrentColorScheme => ThemeIsCurrentTheme && string.Equals(SelectedColorScheme, DesignSystemCfgSettings.Instance.ColorScheme.Name);

		public event EventHandler ThemeChanged;

		DscTheme m_dscTheme;
		/// <summary>
		/// Changing the theme runs a fixed sequence: clear caches, pick master page, ensure
		/// settings, resolve colors and flags, refresh the preview and settings caches, apply
		/// layout elements, then notify.
		/// </summary>
		public DscTheme DscTheme
		{
			get { return this.m_dscTheme; }
			set
			{
				// Assigning the same theme again does nothing, so none of the resets or events
				// below run.
				if (m_dscTheme != value)
				{
					this.m_dscTheme = value;
					// These caches depend on the theme; clearing them here makes CSS, ItemsGroups,
					// the web layout set and the scheme colors rebuild from the new theme on next
					// read.
					this.m_css = null;
					this.m_itemsgroups = null;
					this.m_webLayoutSet = null;
					this.m_selectedColorSchemeColors = null;
					this.ItemsSizesInitialized = false;

					// Resolution order: saved master page name when the theme is current, else the
					// theme's own saved name, else the theme's first master page; a theme name
					// that does not resolve is reported and leaves the master page null.
					ObjectHeader masterPage;
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedMasterPageName != null)
					{
						masterPage = m_dscTheme.GetMasterPage(DesignSystemCfgSettings.Instance.SelectedMasterPageName);
					}
					else if (m_dscTheme.DscSettings?.SelectedMasterPageName != null)
					{
						masterPage = m_dscTheme.GetMasterPage(m_dscTheme.DscSettings.SelectedMasterPageName);
						if (masterPage == null)
							SELDAZOOutput.InternalError($"Master page '{m_dscTheme.DscSettings.SelectedMasterPageName}' is not a master page of the '{m_dscTheme.ActualName}' style.");
					}
					else
						masterPage = m_dscTheme.GetMasterPageAt(0);

					// After this block DscSettings is never null, which the unguarded DscSettings
					// reads below rely on.
					if (m_dscTheme.DscSettings == null)
					{
						m_dscTheme.DscSettings = new DesignSystemConfigurationWizard()
						{
							MasterPageDefaults = new List<MasterPageItemValue>(),
							LayoutElements = new List<LayoutItem>(),
						};
					}
					// Color scheme comes from the saved settings, then the theme's settings, then
					// the theme's declared default, then the first scheme of the theme.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.ColorScheme.Name != null)
					{
						this.SelectedColorScheme = DesignSystemCfgSettings.Instance.ColorScheme.Name;
					}
					else if (m_dscTheme.DscSettings.ColorScheme.Name != null)
					{
						this.SelectedColorScheme = m_dscTheme.DscSettings.ColorScheme.Name;
					}
					else if (m_dscTheme.ActualDefaultColorSchemeName != null)
					{
						this.SelectedColorScheme = m_dscTheme.ActualDefaultColorSchemeName;
					}
					else
					{
						this.SelectedColorScheme = m_dscTheme.ActualColorSchemes[0].Name; ;
					}

					// Gives the variant a valid starting value; the setter ignores invalid values,
					// so if the default variant resolved later is rejected, this value stays
					// selected.
					this.SelectedColorVariant = DesignSystemOptions.Definitions.ColorVariantDefinition.Light;

					// Each of the three flags follows the same order, saved settings when the
					// theme is current, then theme settings, and defaults to true when neither has
					// a value.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.EnableBaseColorSelection.HasValue)
					{
						this.EnableBaseColorSelection = DesignSystemCfgSettings.Instance.EnableBaseColorSelection.Value;
					}
					else if (m_dscTheme.DscSettings.EnableBaseColorSelection.HasValue)
					{
						this.EnableBaseColorSelection = m_dscTheme.DscSettings.EnableBaseColorSelection.Value;
					}
					else
					{
						this.EnableBaseColorSelection = true;
					}
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.EnableDarkModeSelection.HasValue)
					{
						this.EnableDarkModeSelection = DesignSystemCfgSettings.Instance.EnableDarkModeSelection.Value;
					}
					else if (m_dscTheme.DscSettings.EnableDarkModeSelection.HasValue)
					{
						this.EnableDarkModeSelection = m_dscTheme.DscSettings.EnableDarkModeSelection.Value;
					}
					else
					{
						this.EnableDarkModeSelection = true;
					}
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.EnableLanguageSelection.HasValue)
					{
						this.EnableLanguageSelection = DesignSystemCfgSettings.Instance.EnableLanguageSelection.Value;
					}
					else if (m_dscTheme.DscSettings.EnableLanguageSelection.HasValue)
					{
						this.EnableLanguageSelection = m_dscTheme.DscSettings.EnableLanguageSelection.Value;
					}
					else
					{
						this.EnableLanguageSelection = true;
					}

					// The selected base color starts equal to the default, and both setters also
					// forward the value to the preview provider.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.DefaultBaseColor != null)
					{
						this.DefaultBaseColor = DesignSystemCfgSettings.Instance.DefaultBaseColor;
					}
					else if (m_dscTheme.DscSettings.DefaultBaseColor != null)
					{
						this.DefaultBaseColor = m_dscTheme.DscSettings.DefaultBaseColor;
					}
					else
					{
						this.DefaultBaseColor = m_dscTheme.BaseColors.FirstOrDefault()?.Name;
					}
					this.SelectedBaseColor = this.DefaultBaseColor;

					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.DefaultColorVariant != null)
					{
						this.DefaultColorVariant = DesignSystemCfgSettings.Instance.DefaultColorVariant;
					}
					else if (m_dscTheme.DscSettings.DefaultColorVariant != null)
					{
						this.DefaultColorVariant = m_dscTheme.DscSettings.DefaultColorVariant;
					}
					else
					{
						this.DefaultColorVariant = m_dscTheme.BaseColors.FirstOrDefault()?.Name;
					}
					this.SelectedColorVariant = this.DefaultColorVariant;

					// Must run after the scheme, variant and base color are chosen, since it reads
					// all three to fill the color defaults of the freshly rebuilt scheme colors.
					this.UpdateColorDefaults();

					// Points the preview at the new theme's style so rendered samples use its CSS.
					this.PreviewProvider.StyleObject = DscTheme.StyleObject;

					// Caches are reset before the Get calls below so the settings are reloaded for
					// this model rather than served from earlier values.
					SELDAZOGeneralSettings.ResetCache(Model);
					WebPanelDesignerSettings.ResetCache(Model);
					GarroTixSettings.ResetCache(Model);

					SELDAZOGeneralSettings.Get(Model).DesignSystemFamily = m_dscTheme.DefaultUX;

					// Rebuilt on every theme change from the freshly loaded settings, replacing
					// any earlier LayoutItems instance.
					this.LayoutItems = new LayoutItems(SELDAZOGeneralSettings.Get(Model), WebPanelDesignerSettings.Get(Model), GarroTixSettings.Get(Model), RaltaVioSettings.Get(Model));

					List<DesignSystemConfigurationWizard.LayoutItem> layoutElements;
					// When the theme is current and saved layout elements exist, the list is empty
					// and the loop applies nothing; otherwise the theme's saved elements are
					// applied.
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.LayoutElements != null)
					{
						layoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>();
					}
					else if (m_dscTheme.DscSettings.LayoutElements != null)
					{
						layoutElements = m_dscTheme.DscSettings.LayoutElements;
					}
					else
					{
						layoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>();
					}
					foreach (DesignSystemConfigurationWizard.LayoutItem item in layoutElements)
					{
						// Saved elements whose name has no definition are skipped.
						LayoutItemDefinition itemDefinition = this.LayoutItems.GetDefinition(item.Name);
						if (itemDefinition != null)
						{
							itemDefinition.ValueAsString = item.DefaultOptionValue().Value;
						}
					}

					GarroTixSettings.Get(this.Model).StandardActions.Display.Layout = "InGrid";

					// Raised before the master page is updated, so handlers see the new theme
					// while MasterPage still holds the previous value.
					ThemeChanged?.Invoke(this, EventArgs.Empty);

					// Item values are cleared only when the master page actually changes;
					// assigning through the property raises MasterPageChanged.
					if (!object.Equals(m_masterPage, masterPage)) {
						this.m_masterPageItemsValues = null;
						this.MasterPage = masterPage;
					}

					// Runs on every theme change, even when the master page stayed the same.
					Helpers.InitializeMasterPage(this);
				}
			}
		}

		Utils.Preview.CSS m_css;
		/// <summary>
		/// Lazy wrapper over the theme's style object; reset by the theme setter.
		/// </summary>
		public Utils.Preview.CSS CSS
		{
			get
			{
				if (m_css == null)
				{
					m_css = new Utils.Preview.CSS(DscTheme.StyleObject);
				}
				return m_css;
			}
		}

		List<DesignSystemOptions.Value> m_activeDesignSystemOptionsValues;
		/// <summary>
		/// Derived from the selected variant and base color; the setters of those two and of the
		/// defaults set this back to null so it is recomputed.
		/// </summary>
		public List<DesignSystemOptions.Value> ActiveDesignSystemOptionsValues {
			get
			{
				if (m_activeDesignSystemOptionsValues == null)
				{
					DesignSystemOptions.ActiveOptions activeOptions = new DesignSystemOptions.ActiveOptions()
					{
						ColorVariant = this.SelectedColorVariant,
						BaseColor = this.SelectedBaseColor,
					};
					m_activeDesignSystemOptionsValues = DesignSystemOptions.GetDesignSystemOptions(activeOptions);
				}
				return m_activeDesignSystemOptionsValues;
			}
		}

		List<Utils.DesignSystemCfg.ItemsGroup> m_itemsgroups;
		/// <summary>
		/// Builds groups from clones of the theme's items, so edits made to these items do not
		/// touch the theme's own objects.
		/// </summary>
		public IEnumerable<Utils.DesignSystemCfg.ItemsGroup> ItemsGroups
		{
			get
			{
				if (m_itemsgroups == null)
				{
					m_itemsgroups = new List<Utils.DesignSystemCfg.ItemsGroup>();
					foreach (Utils.DesignSystemCfg.ItemsGroup itemGroup in DscTheme.ActualItemsGroups())
					{
						Utils.DesignSystemCfg.ItemsGroup itemsGroup = new Utils.DesignSystemCfg.ItemsGroup()
						{
							Category = itemGroup.Category,
							Title = itemGroup.Title,
						};
						foreach (SizableItem item in itemGroup.SizableItems)
						{
							var v = item.Clone();
							// For color items bound to a variable, every option combination of
							// every property gets as default the scheme color's selected value for
							// that variant and base color pair; First throws if either option is
							// missing.
							if (v.CfgProperty is ColorCfgProperty colorCfgProperty && v.ActualVariableId() != null)
							{
								HtmlColorMap colorMap = GetColorMap(v.ActualVariableId());
								if (colorMap != null)
								{
									foreach (var p in colorCfgProperty.PropertiesToSet)
									{
										foreach (var optionValue in p.OptionValues)
										{
											var baseColor = optionValue.OptionValues.First(o => o.Item1 == DesignSystemOptions.Definitions.BaseColor.OptionName).Item2;
											var colorVariant = optionValue.OptionValues.First(o => o.Item1 == DesignSystemOptions.Definitions.ColorVariant.OptionName).Item2;
											p.UpdateDefault(optionValue.DesignSystemOptionValues, colorMap.GetColorState(colorVariant, baseColor).SelectedHtmlColor);
										}

									}
								}
							}
							itemsGroup.AddItem(v);
						}
						m_itemsgroups.Add(itemsGroup);
					}
				}
				return m_itemsgroups;
			}
		}

		/// <summary>
		/// Walks the cached ItemsGroups, so every call yields the same cloned item instances.
		/// </summary>
		IEnumerable<SizableItem> AllSizableItems()
		{
			foreach (var itemGroup in this.ItemsGroups)
			{
				foreach (var item in itemGroup.SizableItems)
				{
					yield return item;
				}
			}
		}

		public IEnumerable<string> AvailableFonts => DscTheme.StyleObject.StyleFonts;

		ObjectHeader m_masterPage;
		/// <summary>
		/// MasterPageChanged is raised only when the value differs by object.Equals.
		/// </summary>
		public ObjectHeader MasterPage
		{
			get { return this.m_masterPage; }
			set
			{
				if (!object.Equals(m_masterPage, value))
				{
					m_masterPage = value;

					MasterPageChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler MasterPageChanged;

		WebLayoutSet m_webLayoutSet;
		/// <summary>
		/// Resolution order: saved description when the theme is current, then the theme's saved
		/// description, then the layout set holding the configured responsive work-with layout, and
		/// finally the set at index 0.
		/// </summary>
		public WebLayoutSet SelectedWebLayoutSet
		{
			get {
				if (m_webLayoutSet == null)
				{
					WebLayoutSet wls = null;
					if (ThemeIsCurrentTheme && DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription != null)
					{
						wls = m_dscTheme.GetWebLayoutSet(DesignSystemCfgSettings.Instance.SelectedWebLayoutSetDescription);
					}
					else if (m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription != null)
					{
						wls = m_dscTheme.GetWebLayoutSet(m_dscTheme.DscSettings?.SelectedWebLayoutSetDescription);
					}
					else
					{
						var webLayout = GarmeLin.GarroTix.GarroTixSettings.Get(this.Model).Layout.ResponsiveWorkWithLayout;
						if (webLayout != null)
							wls = m_dscTheme.GetWebLayoutSetWithObject(webLayout.QualifiedNameString);
					}
					if (wls == null)
						wls = m_dscTheme.GetWebLayoutSet(0);

					// Assigned through the setter so the layout property side effect below also
					// runs on first read.
					this.SelectedWebLayoutSet = wls;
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
						// Uses the first web layout of the set; the layout property is written
						// only when its current value differs.
						WebPanel webLayout = m_webLayoutSet.GetLayoutObject(this.Model, this.m_webLayoutSet.WebLayouts[0]);
						if (webLayout != null && webLayout.GetLayoutPropertyValue() != webLayout)
						{
							webLayout.SetLayoutPropertyValue();
						}
					}
				}
			}
		}

		string m_selectedColorScheme;
		/// <summary>
		/// A new scheme clears the scheme colors, which also drops any edits made through
		/// SetColorMap.
		/// </summary>
		public string SelectedColorScheme
		{
			get
			{
				return this.m_selectedColorScheme;
			}
			set
			{
				if (m_selectedColorScheme == value)
					return;

				m_selectedColorScheme = value;

				m_selectedColorSchemeColors = null;
			}
		}

		string m_selectedColorVariant;
		/// <summary>
		/// Invalid or unchanged values are ignored silently; a real change clears the active option
		/// values.
		/// </summary>
		public string SelectedColorVariant
		{
			get { return this.m_selectedColorVariant; }
			set {
				if (m_selectedColorVariant == value)
					return;
				if (!DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(value))
					return;
				m_selectedColorVariant = value;

				this.m_activeDesignSystemOptionsValues = null;
			}
		}

		string m_selectedBaseColor;
		/// <summary>
		/// Same checks as the variant; a real change also forwards the value to the preview
		/// provider.
		/// </summary>
		public string SelectedBaseColor
		{
			get { return this.m_selectedBaseColor; }
			set
			{
				if (m_selectedBaseColor == value)
					return;
				if (!DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(value))
					return;
				m_selectedBaseColor = value;

				this.m_activeDesignSystemOptionsValues = null;
				
				if (this.PreviewProvider != null)
					this.PreviewProvider.BaseColor = value;
			}
		}

		string m_DefaultBaseColor;
		/// <summary>
		/// Same validation and cache clearing as SelectedBaseColor, and forwards the default to the
		/// preview provider.
		/// </summary>
		public string DefaultBaseColor
		{
			get { return this.m_DefaultBaseColor; }
			set
			{
				if (m_DefaultBaseColor == value)
					return;
				if (!DesignSystemOptions.Definitions.BaseColor.IsValidOptionValue(value))
					return;
				m_DefaultBaseColor = value;

				this.m_activeDesignSystemOptionsValues = null;

				if (this.PreviewProvider != null)
					this.PreviewProvider.DefaultBaseColor = value;
			}
		}

		string m_DefaultColorVariant;
		/// <summary>
		/// Validated against the color variant option, not the base color option, and clears the
		/// active option values.
		/// </summary>
		public string DefaultColorVariant
		{
			get { return this.m_DefaultColorVariant; }
			set
			{
				if (m_DefaultColorVariant == value)
					return;
				if (!DesignSystemOptions.Definitions.ColorVariant.IsValidOptionValue(value))
					return;
				m_DefaultColorVariant = value;

				this.m_activeDesignSystemOptionsValues = null;
			}
		}

		/// <summary>
		/// Set by the theme setter from saved settings, theme settings or true; not read elsewhere
		/// in this class.
		/// </summary>
		public bool EnableBaseColorSelection { get; set; }
		public bool EnableDarkModeSelection { get; set; }
		public bool EnableLanguageSelection { get; set; }

		List<MasterPageItemValue> m_masterPageItemsValues;
		/// <summary>
		/// Uses the global defaults when the theme is current or the theme has no defaults, else
		/// the theme's own; each entry goes through Clone, and the list stays empty if the chosen
		/// source is null.
		/// </summary>
		public List<MasterPageItemValue> MasterPageItemsValues
		{
			get
			{
				if (m_masterPageItemsValues == null)
				{
					this.m_masterPageItemsValues = new List<MasterPageItemValue>();
					if (ThemeIsCurrentTheme || DscTheme.DscSettings?.MasterPageDefaults == null || DscTheme.DscSettings.MasterPageDefaults.Count == 0)
					{
						if (DesignSystemCfgSettings.Instance.MasterPageDefaults != null)
							this.m_masterPageItemsValues.AddRange(DesignSystemCfgSettings.Instance.MasterPageDefaults.Select(x => x.Clone()));
					}
					else
					{
						this.m_masterPageItemsValues.AddRange(DscTheme.DscSettings.MasterPageDefaults.Select(x => x.Clone()));
					}
				}
				return this.m_masterPageItemsValues;
			}
		}

		Dictionary<string, HtmlColorMap> m_selectedColorSchemeColors;
		/// <summary>
		/// Loaded for the theme's ActualName and the selected scheme; SetColorMap and
		/// UpdateColorReferences replace entries in this cached dictionary.
		/// </summary>
		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors
		{
			get
			{
				if (m_selectedColorSchemeColors == null)
				{
					m_selectedColorSchemeColors = this.DscTheme.SelectedColorSchemeColors(this.m_dscTheme.ActualName, SelectedColorScheme);
				}
				return m_selectedColorSchemeColors;
			}
		}

		public bool ItemsSizesInitialized { get; private set; }
		/// <summary>
		/// The flag is set before the work so the write happens once per theme; for a theme that is
		/// not current and whose Name differs from ActualName, every item's resolved value is
		/// written into CSS.
		/// </summary>
		public IEnumerable<SizableItem> ItemsSizes
		{
			get
			{
				if (!this.ItemsSizesInitialized)
				{
					this.ItemsSizesInitialized = true;
					if (!ThemeIsCurrentTheme && m_dscTheme.Name != m_dscTheme.ActualName)
					{
						foreach (var item in this.AllSizableItems())
						{
							foreach (var property in item.CfgProperty.PropertiesToSet)
							{
								this.CSS.SetElementValue(item.SelectorType, item.SelectorId, item.VariableId, property, property.GetOptionValue(this.ActiveDesignSystemOptionsValues).Value);
							}
						}
					}
				}
				return this.AllSizableItems();
			}
		}

		/// <summary>
		/// Unknown names give HtmlColorMap.Empty rather than null.
		/// </summary>
		public HtmlColorMap GetColorMap(string colorName)
		{
			if (!this.SelectedColorSchemeColors.ContainsKey(colorName))
				return HtmlColorMap.Empty;

			return this.SelectedColorSchemeColors[colorName];
		}


		public LayoutItems LayoutItems;

		/// <summary>
		/// Applies the value to the currently selected variant and base color only.
		/// </summary>
		public void SetColorMap(string colorName, string value)
		{
			HtmlColorMap colorMap = this.GetColorMap(colorName);
			if (colorMap == null)
				return;

			this.SetColorMap(colorMap, this.SelectedColorVariant, this.SelectedBaseColor, value);
		}

		/// <summary>
		/// Works on a clone, stores it under its name, then propagates; returns true when an item
		/// or another map referenced this color.
		/// </summary>
		public bool SetColorMap(HtmlColorMap colorMap, string colorVariant, string baseColor, string value)
		{
			HtmlColorMap newColorMap = colorMap.Clone();
			newColorMap.SetSelectedValue(colorVariant, baseColor, value);
			this.SelectedColorSchemeColors[newColorMap.Name] = newColorMap;
			var changed = UpdateColorReferences(newColorMap, colorVariant, baseColor);
			return changed;
		}

		public void UpdateColorDefaults()
		{
			UpdateColorDefaults(this.SelectedColorVariant, this.SelectedBaseColor);
		}

		/// <summary>
		/// Iterates a copy of the values because UpdateColorReferences replaces entries in the same
		/// dictionary.
		/// </summary>
		public void UpdateColorDefaults(string colorVariant, string baseColor)
		{
			List<HtmlColorMap> htmlColorMaps = new List<HtmlColorMap>(SelectedColorSchemeColors.Values);
			foreach (var htmlColorMap in htmlColorMaps)
			{
				this.UpdateColorReferences(htmlColorMap, colorVariant, baseColor);
			}
		}

		/// <summary>
		/// Example: setting map A to a new selected color for Light updates items defaulting to A
		/// and resets items bound to A; a map B whose default color name is A gets A's color as
		/// default, and also as selected if B still used its default, then B's own items are
		/// updated. Maps that default to B are not followed.
		/// </summary>
		private bool UpdateColorReferences(HtmlColorMap colorMap, string colorVariant, string baseColor)
		{
			var colorName = colorMap.Name;
			var newState = colorMap.GetColorState(colorVariant, baseColor);
			bool changed = false;
			var designSystemOptions = DesignSystemOptions.GetDesignSystemOptions(colorVariant, baseColor);
			// 1) Update all the items that reference this color.
			changed = this.UpdateReferencesByColorVariableId(colorName, newState.SelectedHtmlColor, designSystemOptions) || changed;

			// 2) Update all the color maps with that points to this one. (If necessary the sizable items that points to it)
			List<HtmlColorMap> updatedColorMaps = new List<HtmlColorMap>();
			// Replacements are collected first and written after this loop, because the query is
			// still enumerating the dictionary's values.
			foreach (var colMap in SelectedColorSchemeColors.Values.Where(x => x.GetColorState(colorVariant, baseColor).DefaultColorName.EqualsIgnoreCase(colorName)))
			{
				var newColMap = colMap.Clone();
				var newColMapState = newColMap.GetColorState(colorVariant, baseColor);
				if (newColMapState.IsDefaultColor)
				{
					newColMapState.SetSelectedValue(newState.SelectedHtmlColor);
				}
				newColMapState.SetDefaultValue(newState.SelectedHtmlColor);

				updatedColorMaps.Add(newColMap);
			}
			// Any dependent map counts as a change, even if none of its items were updated.
			changed = changed || updatedColorMaps.Any();
			foreach (var colMap in updatedColorMaps)
			{
				this.SelectedColorSchemeColors[colMap.Name] = colMap;
				// Dependent items get the dependent map's own selected value. The result is ignored; the change
				// was already counted above.
				this.UpdateReferencesByColorVariableId(colMap.Name, colMap.GetColorState(colorVariant, baseColor).SelectedHtmlColor, designSystemOptions);
			}
			return changed;
		}

		/// <summary>
		/// Matches are case-insensitive; items whose default points at the color get a new default,
		/// and items bound to the color itself are reset to the value.
		/// </summary>
		private bool UpdateReferencesByColorVariableId(string colorVariableId, string colorValue, List<DesignSystemOptions.Value> designSystemOptions)
		{
			bool found = false;
			foreach (var item in this.ColorCfgItems.Where(x => x.DefaultValueVariableId.EqualsIgnoreCase(colorVariableId)))
			{
				item.CfgProperty.UpdateDefault(designSystemOptions, colorValue);
				found = true;
			}
			foreach (var item in this.ColorCfgItems.Where(x => x.VariableId.EqualsIgnoreCase(colorVariableId)))
			{
				item.CfgProperty.Reset(designSystemOptions, colorValue);
				found = true;
			}
			return found;
		}

		// Propiedades utilitarias para la pagina
		public bool ShowRowsPerPage {
			// Shown whenever the rows-per-page list is not blank.
			get { return !string.IsNullOrWhiteSpace(this.LayoutItems.rowsPerPage.Value); }
			set {
				if (value)
				{
					// Se habilito
					this.LayoutItems.rowsPerPage.Value = "10,20,50,100,200";
				}
				else
				{
					// Clearing the list hides it; enabling writes the fixed list and replaces any
					// custom list.
					this.LayoutItems.rowsPerPage.Value = string.Empty;
				}
			}
		}

		/// <summary>
		/// These output fields are not read or written anywhere in this class.
		/// </summary>
		public string OutMasterPageName;
		public string OutMasterPageDescription;

		public bool OverwriteMasterPage;
		public bool SetDefaultMasterPage, SetDefaultTheme;
		public bool ResetStyle;

		/// <summary>
		/// A user-defined theme keeps its own qualified name; any other theme gets its style name
		/// with the suffix Custom.
		/// </summary>
		public string CustomStyleName
		{
			get
			{
				if (this.DscTheme.Type == StyleTypes.UserDefined)
					return this.DscTheme.StyleObject.QualifiedNameString;
				return $"{this.DscTheme.StyleObject.Name}Custom";
			}
		}
	}
}
