/*
 * Holds the wizard's choices as public fields with no behavior of their own. These include the
 * chosen theme and style, layout set, color scheme with resolved colors, images, master page,
 * sizes, color variant switches, the settings object, and the flags controlling what gets written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Drawing;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class DscWizardResult
	{
		public string SelectedThemeName;
		public StyleTypes ActualStyleType = StyleTypes.Theme;
		public string ActualStyleName;
		public WebLayoutSet SelectedWebLayoutSet = new WebLayoutSet();
		public string CustomStyleName;
		public DesignSystemFamily DefaultUX;
		/// <summary>
		/// Starts as an empty string rather than null, so string operations on an untouched result
		/// do not throw.
		/// </summary>
		public string SelectedColorSchemeName = string.Empty;
		public List<StaticImage> Images = new List<StaticImage>();
		public List<ImageDescription> ColoredImages;
		public WebPanelItem SelectedMasterPageItem;

		public List<SizableItem> SelectedSizes;
		public List<LayoutItemDefinition> LayoutItemsDefinition;

		public object GeneralSettings;
		public object DesignerSettings;
		public object EntityServicesSettings;
		public object PromptSettings;

		// Color Variant
		public bool EnableBaseColorSelection = true;
		public bool EnableDarkModeSelection = true;
		public bool EnableLanguageSelection = true;
		public string DefaultBaseColor;
		public string DefaultColorVariant;

		public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors;

		public List<MasterPageItemValue> MasterPageItemValues = new List<MasterPageItemValue>();

		public string OutMasterPageName;
		public string OutMasterPageDescription;
		public bool OverwriteMasterPage;
		public bool SetDefaultMasterPage;
		public bool SetDefaultTheme;
		public bool ResetStyle;
		public Settings.DesignSystemConfigurationWizard DscSettings;
	}
}
