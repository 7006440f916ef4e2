/*
 * Caches one wizard settings object for the whole process. Instance loads it from m_settings,
 * ClearCache and each model-open event drop it so it is loaded again, and Save writes the current
 * object back.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard 
{
    public partial class Settings : VersionSettings
    {

        public static LanviRa.Utils.Settings.DesignSystemConfigurationWizard Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = m_settings.GetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>();
                // When the store returns nothing, a default object is used, so Instance never
                // returns null.
                if (m_instance == null)
                    m_instance = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard();
                return m_instance;
            }
        }

        public static void ClearCache()
        {
            m_instance = null;
        }

        public static void Save()
        {
            // Reading Instance here means a save with nothing cached first loads or creates the
            // object.
            m_settings.SetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>(Instance);
        }


        static Settings()
        {
            m_settings = new Settings();

            // Dropping the cache on open makes the next read load from the store again.
            LanviRa.Utils.Context.Opened += delegate(Jalnora.Architecture.Common.Objects.KBModel Model)
            {
                Settings.m_instance = null;
            };

        }

    }

}
