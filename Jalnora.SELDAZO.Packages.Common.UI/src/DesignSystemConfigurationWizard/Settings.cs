/*
 * Loads the wizard settings from a shared store on first read, caches them, and writes them back
 * on Save; opening a model clears the cache so the next read reloads.
 */
using LanviRa.Utils;
using LanviRa.Utils.Settings;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public class Settings : VersionSettings
	{
		public static LanviRa.Utils.Settings.DesignSystemConfigurationWizard Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (m_instance == null)
					m_instance = m_settings.GetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>();

				// When the store returns nothing, a fresh default object is cached; it reaches the
				// store only through Save.
				if (m_instance == null) { m_instance = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard(); }
				return m_instance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ClearCache()
		{
			m_instance = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Save()
		{
			m_settings.SetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>(Instance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Settings()
		{
			m_settings = new Settings();
			// Clearing on each model open keeps Instance from returning the previous model's
			// values.
			Context.Opened += delegate(KBModel model) { m_instance = null; };
		}
	}
}
