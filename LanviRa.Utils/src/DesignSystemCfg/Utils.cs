/*
 * Applies the saved design-system settings to a style object. First it writes theme colors and
 * size classes into the style. Only if that save succeeds does it, optionally, point basic-layout
 * web panels at the configured master page. UpdateThemeColors builds one map from color name to
 * chosen color and uses it for both style colors and images. UpdateBasicLayoutsMasterPage changes
 * only the web panels that also appear in the theme's Xpz.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.ThemesManagement;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
    public static class Utils
    {
        public static void ApplyDesignSystemConfiguration(ThemeToImport themeToImport, StyleObject styleObject, KBModel model)
        {
            UpdateThemeColors(styleObject, model);
            styleObject.UpdateClasses(DesignSystemCfgSettings.Instance.SelectedSizes, false);

            // If the style object cannot be saved, the master-page step is skipped completely.
            if (!styleObject.Save()) return;

            if (DesignSystemCfgSettings.Instance.SetDefaultMasterPage)
            {
                var masterPageObject = Artech.Genexus.Common.Objects.WebPanel.Get(model, new QualifiedName(DesignSystemCfgSettings.Instance.OutputMasterPageName));
                // When the configured master page is not in the model, no layout is changed.
                if (masterPageObject != null)
                {
                    var masterPageReference = new WebPanelReference(masterPageObject);
                    UpdateBasicLayoutsMasterPage(themeToImport.Xpz, Context.Model, masterPageReference);
                }
            }
        }

        public static bool UpdateThemeColors(StyleObject styleObject, KBModel model)
        {
            bool colorChanged = false;
            // Colors are applied only when the style object is the active theme. Each early return
            // in this method gives false and changes nothing.
            if (DesignSystemCfgSettings.Instance.ActualThemeName != styleObject.QualifiedNameString) return colorChanged;

            var storedTheme = DesignSystemCfg.GetTheme(DesignSystemCfgSettings.Instance.ActualThemeName);
            if (storedTheme == null) return colorChanged;

            var storedTheme_ColorScheme = storedTheme.GetColorScheme(storedTheme.StoredColorSchemeName);
            if (storedTheme_ColorScheme == null) return colorChanged;

            var selectedValuesForTheme = storedTheme.GetColorScheme(DesignSystemCfgSettings.Instance.ColorScheme.Name);
            if (selectedValuesForTheme == null) return colorChanged;

            var listOfUpdatedColors = DesignSystemCfgSettings.Instance.ColorScheme.ChangedColors ?? new List<HtmlColorMap>();

            var updateList = new Dictionary<string, HtmlColorMap>();

            // Each color in the stored scheme uses the user's changed value when there is one.
            // Otherwise it uses the value saved for the selected scheme. A color with neither is
            // left out of the map.
            foreach (var colorDesc in storedTheme_ColorScheme.Colors)
            {

                // A repeated name is ignored, so the first color with that name wins.
                if (!updateList.ContainsKey(colorDesc.Name))
                {
                    var userSelection = listOfUpdatedColors.FirstOrDefault(x => x.Name == colorDesc.Name);
                    if (userSelection == null)
                    {
                        var savedValue = selectedValuesForTheme.GetSchemeColor(colorDesc.Name);
                        if (savedValue == null) continue;
                        userSelection = new HtmlColorMap(colorDesc);
                        userSelection.SetSelectedValue(savedValue);
                    }

                    // The chosen value is also recorded against the stored color before it goes
                    // into the map.
                    userSelection.UpdateStoredValue(colorDesc);
                    updateList.Add(colorDesc.Name, userSelection);
                }


            }

            // The return value reports only whether UpdateColors changed something. The image
            // update on the next line does not affect it.
            colorChanged = styleObject.UpdateColors(updateList, true) || colorChanged;

            styleObject.UpdateImagesColor(storedTheme.ActualImages, updateList);
            return colorChanged;
        }

        public static void UpdateBasicLayoutsMasterPage(ImportExport.Xpz xpz, KBModel model, WebPanelReference masterPageReference)
        {
            // Collects the objects of the "BasicLayoutWeb" descriptor and keeps only the WebPanels
            // among them.
            var allBasicLayoutWebPanels = Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get("BasicLayoutWeb").GetObjects(model).Where(o => o is Artech.Genexus.Common.Objects.WebPanel);

            foreach (Artech.Genexus.Common.Objects.WebPanel webPanel in allBasicLayoutWebPanels)
            {
                // Only panels that also exist in the Xpz are candidates for a master-page change.
                var item = xpz.GetObject(webPanel.Type, webPanel.QualifiedNameString, model);
                if (item != null)
                {
                    //Update the web panel when it has a different master page or the default one.
                    if (MasterPageObjectProperty.Instance.GetValue(webPanel).ObjKey != masterPageReference.ObjKey || MasterPageObjectProperty.Instance.IsDefault(webPanel))
                    {
                        SELDAZOOutput.Message(string.Format(LanviRa.Resources.Messages.UpdatingBasicLayoutMasterPage, webPanel.QualifiedName));
                        MasterPageObjectProperty.Instance.SetValue(webPanel, masterPageReference);
                        // The panel is marked dirty before saving so the property change is saved.
                        webPanel.Dirty = true;
                        webPanel.Save();
                    }
                }
            }
        }
    }
}
