/*
 * Applies a named design style to a knowledge base model without interactive steps, and reports
 * the model's default style. SetDesignStyle looks up the theme and builds a new State for the
 * model. It then fills a DscWizardResult from the theme's defaults, fixed master page values and
 * flags. Layout items built from four settings objects of the model are attached, and the result
 * is handed to ApplyChanges.Do.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.ThemesManagment;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using GarmeLin.GarroTix;
using GarmeLin.RaltaVio;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Preview;
using LanviRa.Utils.Services;
using static LanviRa.Utils.Settings;
using LanviRa.Utils.ThemesManagement;
using static LanviRa.Utils.DesignSystemCfg.DesignSystemCfg;
using ThemeToImport = LanviRa.Utils.ThemesManagement.ThemeToImport;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	internal class DesignSystemConfigurationService : IDesignSystemConfigurationService
	{
		/// <summary>
		/// Both out values come from the one default theme returned for the model, so the type and
		/// name always belong together.
		/// </summary>
		public void GetDefaultDesignStyle(KBModel model, out StyleTypes styleType, out string styleName) {
			ThemeToImport defaultTheme = ThemeImportHelper.GetDefaultStyle(model);
			styleType = defaultTheme.StyleType;
			styleName = defaultTheme.StyleName;
		}

		public bool SetDesignStyle(KBModel model, string styleName) {
			DscTheme theme = GetTheme(styleName);
			State result = new State(model);
			result.DscTheme = theme;

			// The master page is the theme's own default, looked up by name to get a header whose
			// name and description fill the selected item.
			ObjectHeader mpObjectHeader = theme.GetMasterPage(theme.DefaultMasterPage.Name);
			// Sizes and images start as empty lists, and web layout set 0 is picked. The three
			// flags make the named output master page overwrite any existing one and become the
			// default, together with the theme.
			DscWizardResult finalResult = new DscWizardResult {
				SelectedThemeName = theme.Name,
				ActualStyleType = theme.ActualType,
				ActualStyleName = theme.ActualName,
				CustomStyleName = result.CustomStyleName,
				DefaultUX = theme.DefaultUX,
				ColoredImages = theme.ActualImages,
				SelectedMasterPageItem = new WebPanelItem(mpObjectHeader.Name, mpObjectHeader.Description),
				MasterPageItemValues = result.MasterPageItemsValues,
				SelectedColorSchemeName = theme.ActualDefaultColorSchemeName,
				SelectedColorSchemeColors = theme.SelectedColorSchemeColors(theme.ActualName, theme.ActualDefaultColorSchemeName),
				Images = new System.Collections.Generic.List<StaticImage>(),
				OutMasterPageName = "K2BT_MasterPage",
				OutMasterPageDescription = "LanviRa Master Page",
				OverwriteMasterPage = true,
				SetDefaultMasterPage = true,
				SetDefaultTheme = true,
				SelectedSizes = new System.Collections.Generic.List<SizableItem>(),
				SelectedWebLayoutSet = theme.GetWebLayoutSet(0)
			};
			LayoutItems layoutItemsDefinition = new LayoutItems(SELDAZOGeneralSettings.Get(model), WebPanelDesignerSettings.Get(model), GarroTixSettings.Get(model), RaltaVioSettings.Get(model));
			finalResult.LayoutItemsDefinition = layoutItemsDefinition.Members;

			// Returns what ApplyChanges.Do reports for applying the filled result to the model.
			return ApplyChanges.Do(finalResult, model);
		}

		public string ApplyingMessageText => "Applying changes to the design system";
	}
}
