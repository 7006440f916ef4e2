/*
 * Installs and configures the GAMIntegration module in a knowledge base model, and answers
 * questions about its state. InstallLanviRaGAMIntegrationModule drives the sequence. It moves a
 * procedure from an earlier layout, sets the model's IntegratedSecurityLevel to "SecurityHigh"
 * when it differs, and refreshes resources for the default design style. It then imports the
 * module for the model's design system family. If the import succeeds, it points the model's
 * integrated security properties at the login and access-denied web panels.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using static LanviRa.Utils.Services.CommonServices;
using System.Collections.Generic;

namespace LanviRa.KBUtilities.GAMIntegration
{
    public static class GAMIntegrationHelper
    {
        /// <summary>
        /// Returns false for a null model without reading any settings. Otherwise it asks
        /// ModulesManager whether the family stored in the model's general settings is supported by
        /// the "GAMIntegration" module.
        /// </summary>
        public static bool DesignSystemFamilyIsSupported(KBModel model)
        {

            return model != null
                   && ModulesManager.DesignSystemFamilyIsSupportedByModule(DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)), "GAMIntegration");
        }
        /// <summary>
        /// True when the model's IntegratedSecurityLevel is anything other than "SecurityHigh", so
        /// SetLevelToAuthorization still has a change to make. It reads the property and does not
        /// modify the model.
        /// </summary>
        public static bool SetSecurityLevelToAuthorization(KBModel model)
        {
            string SEC_HIGH = "SecurityHigh";
            return model.GetPropertyValue<string>("IntegratedSecurityLevel") != SEC_HIGH;
        }
        public static bool CheckHasIntegrationSecurity(KBModel model)
        {
            return model.GetPropertyValue<bool>("EnableIntegratedSecurity");
        }
        /// <summary>
        /// Checks the GAMIntegration module against the design system family taken from the model's
        /// general settings.
        /// </summary>
        public static bool IsVersionUpdated(KBModel model)
        {
            return ModulesManager.IsModuleUpToDate(model, "GAMIntegration", SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
        }

        public static void InstallLanviRaGAMIntegrationModule(KBModel model)
        {
            // Runs first, so the old procedure is already in its new module before the import
            // below.
            ApplyPreviousVersionFixes(model);
            if (SetSecurityLevelToAuthorization(model))
            {
                SetLevelToAuthorization(model);
                // Saved immediately, so the level change stays persisted even if the import later
                // fails.
                model.Save();
            }

            StyleTypes designStyle;
            string designStyleName;

            // The out values select which design style's resources CheckAndUpdateAllResources
            // checks and updates.
            LanviRa.Utils.Services.CommonServices.DSCService.GetDefaultDesignStyle(model, out designStyle, out designStyleName);
            BasicObjectsManagment.CheckAndUpdateAllResources(model, designStyle, designStyleName);

            List<string> errors;
            // General settings are fetched again for each use. The import fills errors, and they
            // are only read when it returns false.
            if (ImportLanviRaGAMIntegrationModule(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily, out errors))
            {
                SetSecurityModelProperties(model, SELDAZOGeneralSettings.Get(model).DesignSystemFamily);
            }
            else
            {
                // All import errors are reported together as a single message, one error per line.
                SELDAZOOutput.Error(string.Join(System.Environment.NewLine, errors.ToArray()));
            }
        }

        /// <summary>
        /// Moves a procedure left under the old K2BFSG name into the LanviRa.IntegrationProcedures
        /// module; does nothing if either the procedure or the module is absent.
        /// </summary>
        private static void ApplyPreviousVersionFixes(KBModel model)
        {
            var prev_proc = Artech.Genexus.Common.Objects.Procedure.Get(model, new Artech.Architecture.Common.Objects.QualifiedName("K2BFSG.UpdateContextAfterLogin"));
            if (prev_proc != null)
            {
                var newModule = Artech.Architecture.Common.Objects.Module.Get(model, new Artech.Architecture.Common.Objects.QualifiedName("LanviRa.IntegrationProcedures"));
                if(newModule != null)
                {
                    prev_proc.Module = newModule;
                    prev_proc.Save();
                }
            }
        }

        private static void SetSecurityModelProperties(KBModel model, DesignSystemFamily dsFamily)
        {
            // A non-default family looks up panels inside the K2BFSG module and also sets the
            // not-authorized page. The default family only looks up a top-level K2BFSGLogin, so
            // IntegratedSecurityNotAuthorizedWeb is left as it was.
            if (dsFamily != default(DesignSystemFamily))
            {
                var loginwebpanel = WebPanel.Get(model, new Artech.Architecture.Common.Objects.QualifiedName("K2BFSG", "Login"));
                // A missing panel leaves the existing property value untouched instead of clearing
                // it.
                if (loginwebpanel != null)
                    model.SetPropertyValue("IntegratedSecurityLoginWeb", new KBObjectReference(loginwebpanel));
                var accessepnied = WebPanel.Get(model, new Artech.Architecture.Common.Objects.QualifiedName("K2BFSG", "LanviRaAccessDenied"));
                if (accessepnied != null)
                    model.SetPropertyValue("IntegratedSecurityNotAuthorizedWeb", new KBObjectReference(accessepnied));
            }
            else
            {
                var loginwebpanel = WebPanel.Get(model, new Artech.Architecture.Common.Objects.QualifiedName("K2BFSGLogin"));
                if (loginwebpanel != null)
                    model.SetPropertyValue("IntegratedSecurityLoginWeb", new KBObjectReference(loginwebpanel));
            }
            // The model is saved in both branches, even when no panel was found.
            model.Save();
        }


        /// <summary>
        /// Imports the objects listed by GAMIntegrationModuleHelper.ObjectsImplementedByModule for
        /// the given family. Both the result and the errors come straight from ModulesManager.
        /// </summary>
        private static bool ImportLanviRaGAMIntegrationModule(KBModel model, DesignSystemFamily dsFamily, out List<string> errors)
        {
            return ModulesManager.ImportModule(model, "GAMIntegration", dsFamily, GAMIntegrationModuleHelper.ObjectsImplementedByModule, out errors);
        }
        /// <summary>
        /// Writes the same "SecurityHigh" value that SetSecurityLevelToAuthorization compares
        /// against, so that check returns false afterwards. The caller is responsible for saving
        /// the model.
        /// </summary>
        private static void SetLevelToAuthorization(KBModel model)
        {
            string OnlyAuth = "SecurityHigh";
            model.SetPropertyValue("IntegratedSecurityLevel", OnlyAuth);
        }
    }
}
