/*
 * Applies the design-system wizard's choices to a theme object. ApplyDesignSystemConfiguration
 * first recolors the theme. It then, if the wizard asks for it, points layout web panels at a
 * chosen master page. Recoloring has two steps: the first UpdateThemeColors works out which colors
 * of the theme's default scheme were changed in the wizard, and the second overload pushes those
 * colors into the palette, the styles and each listed image through ThemeImportHelper. All methods
 * read shared singletons (Settings.Instance, DesignSystemCfg.Instance, Context.Model) rather than
 * taking them as arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Utils;
using static LanviRa.Utils.Settings;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public class Utils
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void ApplyDesignSystemConfiguration(Artech.Genexus.Common.Objects.Theme themeObject, Artech.Architecture.Common.Objects.KBModel model)
		{
			// Colors are updated whether or not the master page option is set.
			UpdateThemeColors(themeObject, model);
			// The cast throws if the current settings are not the wizard's settings type.
			LanviRa.Utils.Settings.DesignSystemConfigurationWizard settings = (LanviRa.Utils.Settings.DesignSystemConfigurationWizard)Settings.Instance;
			if (settings.SetDefaultMasterPage)
			{
				Artech.Genexus.Common.Objects.WebPanel masterPage = Artech.Genexus.Common.Objects.WebPanel.Get(model, new Artech.Architecture.Common.Objects.QualifiedName(settings.OutputMasterPageName));
				// If no web panel has the configured name, the master page step is skipped without
				// any message.
				if (masterPage != null)
				{
					Artech.Genexus.Common.CustomTypes.WebPanelReference masterPageReference = new Artech.Genexus.Common.CustomTypes.WebPanelReference(masterPage);
					// The theme's name is used as the category name, and the shared Context.Model
					// is passed in place of the model argument.
					UpdateBasicLayoutsMasterPage(themeObject.Name, LanviRa.Utils.Context.Model, masterPageReference);
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void UpdateThemeColors(Artech.Genexus.Common.Objects.Theme themeObject, Artech.Architecture.Common.Objects.KBModel model)
		{
			DesignSystemCfg dSC = DesignSystemCfg.Instance;
			// Theme names are matched case-insensitively against the theme's qualified name; a
			// theme without a configuration entry is left unchanged.
			Theme curTheme = dSC.Themes.FirstOrDefault(theme => string.Compare(theme.Name, themeObject.QualifiedNameString, true) == 0);
			if (curTheme == null)
			{
				return;
			}
			LanviRa.Utils.Settings.DesignSystemConfigurationWizard settings = (LanviRa.Utils.Settings.DesignSystemConfigurationWizard)Settings.Instance;
			if (settings.ColorScheme.Name == null)
			{
				return;
			}
			// Picking the scheme that is already the default changes nothing.
			if (string.Compare(curTheme.DefaultColorSchemeName, settings.ColorScheme.Name, true) == 0)
			{
				return;
			}
			// The default scheme supplies the original colors, and this lookup, unlike the one
			// above, is case-sensitive.
			ColorSchemeDescription curColorScheme = curTheme.ColorSchemes.FirstOrDefault(scheme => string.Compare(scheme.Name, curTheme.DefaultColorSchemeName) == 0);
			if (curColorScheme == null)
			{
				return;
			}
			// The selected scheme must also exist in this theme, again compared case-sensitively.
			if (curTheme.ColorSchemes.FirstOrDefault(scheme => string.Compare(scheme.Name, ((LanviRa.Utils.Settings.DesignSystemConfigurationWizard)Settings.Instance).ColorScheme.Name) == 0) == null)
			{
				return;
			}
			List<LanviRa.Utils.HtmlColorMap> changedColors = settings.ColorScheme.ChangedColors;
			if (changedColors == null)
			{
				// A null change list is treated as empty, so no colors are collected and the
				// second overload does nothing.
				changedColors = new List<LanviRa.Utils.HtmlColorMap>();
			}
			Dictionary<string, LanviRa.Utils.HtmlColorMap> SelectedColorSchemeColors = new Dictionary<string, LanviRa.Utils.HtmlColorMap>();
			foreach (ColorDescription colorDesc in curColorScheme.Colors)
			{
				// If a color name repeats in the scheme, the first occurrence wins.
				if (SelectedColorSchemeColors.ContainsKey(colorDesc.Name))
				{
					continue;
				}
				LanviRa.Utils.HtmlColorMap storedColor = changedColors.FirstOrDefault(color => color.Name == colorDesc.Name);
				// Entries equal to HtmlColorMap.Empty are skipped, so only colors the wizard
				// changed are carried over.
				if (storedColor.Equals(LanviRa.Utils.HtmlColorMap.Empty))
				{
					continue;
				}
				// Pairs the change with the default scheme's color of the same name, e.g. Primary
				// changed in the wizard and #112233 in the default scheme gives key Primary with
				// StoredHtmlColor #112233.
				storedColor.StoredHtmlColor = colorDesc.HtmlColorString;
				SelectedColorSchemeColors.Add(colorDesc.Name, storedColor);
			}
			UpdateThemeColors(SelectedColorSchemeColors, themeObject, curTheme.Images, model);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void UpdateThemeColors(Dictionary<string, LanviRa.Utils.HtmlColorMap> SelectedColorSchemeColors, Artech.Genexus.Common.Objects.Theme themeObject, IEnumerable<ImageDescription> images, Artech.Architecture.Common.Objects.KBModel model)
		{
			// An empty map leaves the palette, the styles and the images untouched.
			if (SelectedColorSchemeColors.Count > 0)
			{
				Jalnora.SELDAZO.Common.ThemesManagment.ThemeImportHelper.UpdatePalette(SelectedColorSchemeColors, themeObject.ColorPalette);
				Jalnora.SELDAZO.Common.ThemesManagment.ThemeImportHelper.UpdateThemeStyles(SelectedColorSchemeColors, themeObject);
				foreach (ImageDescription curImage in images)
				{
					Jalnora.SELDAZO.Common.ThemesManagment.ThemeImportHelper.UpdateImageColor(curImage.Name, curImage.PalettColorName, model, themeObject, SelectedColorSchemeColors);
				}
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static public void UpdateBasicLayoutsMasterPage(string categoryName, Artech.Architecture.Common.Objects.KBModel model, Artech.Genexus.Common.CustomTypes.WebPanelReference masterPageReference)
		{
			// The category comes from the model argument, but the web panels are enumerated from
			// Context.Model.
			Artech.Architecture.Common.Objects.KBCategory category = Artech.Architecture.Common.Objects.KBCategory.Get(model, categoryName);
			foreach (Artech.Genexus.Common.Objects.WebPanel curWebPanel in Artech.Genexus.Common.Objects.WebPanel.GetAll(LanviRa.Utils.Context.Model))
			{
				// Only web panels marked as layouts are considered.
				if (!IsLayoutProperty.Instance.GetValue(curWebPanel))
				{
					continue;
				}
				if (!System.Linq.Enumerable.Contains(((Artech.Udm.Framework.Entity)curWebPanel).Categories, category))
				{
					continue;
				}
				// A panel is skipped only if it explicitly holds this master page; one that gets
				// it merely as a default value is still set explicitly.
				if (MasterPageObjectProperty.Instance.GetValue(curWebPanel).ObjKey == masterPageReference.ObjKey && !MasterPageObjectProperty.Instance.IsDefault(curWebPanel))
				{
					continue;
				}
				// Each updated panel is reported, then marked dirty and saved one at a time.
				SELDAZOOutput.Message(string.Format(LanviRa.Resources.Messages.UpdatingBasicLayoutMasterPage, curWebPanel.QualifiedName));
				MasterPageObjectProperty.Instance.SetValue(curWebPanel, masterPageReference);
				((Artech.Udm.Framework.Entity)curWebPanel).Dirty = true;
				((Artech.Udm.Framework.Entity)curWebPanel).Save();
			}
		}
	}
}
