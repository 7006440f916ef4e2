/*
 * Writes the chosen design-system family, theme and master page into the model's designer settings
 * in one call, then saves the web panel designer settings. Responsive and non-responsive themes go
 * to different properties.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using PropertiesDefinition = LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class ThemeConfigurationHelper
    {
        public static void SetDefaultProperties
            (KBModel model
            , string dsFamily
            , KBObjectReference themeRef
            , KBObjectReference masterPageReference
            , bool isResponsive)
        {
            SELDAZOGeneralSettings seldaZoGeneralSettings = SELDAZOGeneralSettings.Get(model);
            WebPanelDesignerSettings wpDesignerSettings = WebPanelDesignerSettings.Get(model);
            // get the appropriate design system
            seldaZoGeneralSettings.DesignSystemFamily = PropertiesDefinition.DesignSystemFamilyProperty.FromString(dsFamily);

            wpDesignerSettings.MasterPage = masterPageReference;
            // Responsive: the theme goes to ResponsiveTheme and ResponsiveLayoutObject is reset.
            // Non-responsive: the theme goes to Theme and the design-system family property
            // assigned above is reset.
            if (isResponsive)
            {
                wpDesignerSettings.ResponsiveTheme = themeRef;
                wpDesignerSettings.SettingsAttributes.ResetProperty("ResponsiveLayoutObject");
            }
            else
            {
                wpDesignerSettings.Theme = themeRef;
                PropertiesDefinition.DesignSystemFamilyProperty.Instance.Reset(seldaZoGeneralSettings);
            }

            wpDesignerSettings.Save();
        }
    }
}
