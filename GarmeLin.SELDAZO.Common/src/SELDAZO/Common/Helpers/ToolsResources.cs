/*
 * Brings a knowledge base model's pattern resources up to date using the model's default design
 * style. It marks the installation active, checks language versions, updates themes and modules,
 * and refreshes global events.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.LanguageHandling;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.ThemesManagment;
using static LanviRa.Utils.Services.CommonServices;
using Globals = LanviRa.Utils.Globals;
using GlobalEventsHelper = Jalnora.SELDAZO.Common.Helpers.GlobalEventsHelper;

namespace GarmeLin.SELDAZO.Common.Helpers
{
    #region ToolsResources class

    public static class ToolsResources
    {
        /// <summary>
        /// Public entry point that looks up the model's default design style type and name and
        /// passes them to the private overload.
        /// </summary>
        public static void CheckAndUpdate(KBModel model)
        {
            LanviRa.Utils.StyleTypes styleType = default(LanviRa.Utils.StyleTypes);
            string styleName = null;
            DSCService.GetDefaultDesignStyle(model, out styleType, out styleName);
            CheckAndUpdate(model, styleType, styleName);
        }

        private static void CheckAndUpdate(KBModel model, LanviRa.Utils.StyleTypes styleType, string styleName)
        {
            if (Globals.UpdatingPatternResources.GetValue(model)) // Necessary to avoid being called twice because of the UI controls configuration update.
                return;//it's already being upgraded
            // The per-model flag is set before any work and cleared in finally, so a failure part
            // way through does not leave later calls returning early.
            Globals.UpdatingPatternResources.SetValue(model, true);
            try
            {
                LanviRaInstallationStatusProperty.Instance.SetValue(model, LanviRaStatus.Active);
                LanguageImportHelper.Instance.CheckActiveLanguagesVersions(model);
                // A non-null theme family is written to the general settings before the module
                // steps. Those steps read DesignSystemFamily from the settings, so they see the
                // updated family.
                var themeFamily = ThemeImportHelper.UpdateThemes(model, styleType, styleName);
                if (themeFamily != null)
                {
                    ThemeImportHelper.SetDesignSystemFamilyToGeneralSettings(model, themeFamily);
                }
                ModulesManager.CheckForModuleAutomaticUpdates(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
                ModulesManager.UpgradeModuleMinorVersions(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
                GlobalEventsHelper.Instance.UpdateGlobalEvents(model);
            }
            finally
            {
                Globals.UpdatingPatternResources.Reset(model);
            }
        }
    }
    #endregion
}
