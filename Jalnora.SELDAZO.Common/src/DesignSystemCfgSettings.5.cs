/*
 * Lazily loads a design system wizard settings object from a static settings store and caches it.
 * The cache is dropped on ClearCache or when a model opens, and Save writes the cached object
 * back.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class DesignSystemCfgSettings : VersionSettings
	{
		public static Settings.DesignSystemConfigurationWizard Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = ((Settings)m_settings).GetSettings<Settings.DesignSystemConfigurationWizard>();
					// Falls back to a new default object, so Instance never returns null.
					if (m_instance == null)
					{
						m_instance = new Settings.DesignSystemConfigurationWizard();
					}
				}
				return m_instance;
			}
		}

		public static void ClearCache()
		{
			DesignSystemCfgSettings.m_instance = null;
		}

		public static void Save()
		{
			((Settings)m_settings).SetSettings<Settings.DesignSystemConfigurationWizard>(Instance);
		}

		static DesignSystemCfgSettings()
		{
			m_settings = new DesignSystemCfgSettings();
			// Clearing here makes the next Instance read reload from the store.
			Context.Opened += (KBModel model) => { m_instance = null; };
		}
	}
}
