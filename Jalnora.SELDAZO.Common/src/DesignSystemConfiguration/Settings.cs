/*
 * Caches the wizard's settings object from one private store keyed by
 * "DesignSystemConfigurationWizard". Instance loads it on first read, Save writes the cached
 * object back, and ClearCache or opening a model drops it so the next read reloads.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public partial class Settings : LanviRa.Utils.VersionSettings
	{
		private static readonly Settings m_settings;
		private static LanviRa.Utils.Settings.DesignSystemConfigurationWizard m_instance;

		private Settings() : base("DesignSystemConfigurationWizard") { }

		public static LanviRa.Utils.Settings.DesignSystemConfigurationWizard Instance
		{
			get
			{
                if (m_instance == null)
                {
                    m_instance = m_settings.GetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>(); 
                    // When nothing is stored, a new default object is used, so Instance does not
                    // return null.
                    if (m_instance == null)
                    {
                        m_instance = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard();
                    }
                }
				return m_instance;
			}
		}

		public static void ClearCache()
		{
			m_instance = null;
		}

		public static void Save()
		{
			// Goes through Instance, so saving before any read stores the loaded or default
			// object.
			m_settings.SetSettings(Instance);
		}

		static Settings()
		{
			m_settings = new Settings();
            LanviRa.Utils.Context.Opened += (model => m_instance = null);
		}
	}
}
