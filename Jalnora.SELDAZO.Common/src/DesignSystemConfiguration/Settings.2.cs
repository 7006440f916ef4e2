/*
 * Lazily loads and caches the wizard settings, writes them back on request, and clears the cache
 * when a model is opened.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
	public partial class Settings : VersionSettings
	{
		public static LanviRa.Utils.Settings.DesignSystemConfigurationWizard Instance
		{
			// Falls back to a new default object when nothing is stored, so Instance is never
			// null.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => m_instance ?? (m_instance = m_settings.GetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>() ?? new LanviRa.Utils.Settings.DesignSystemConfigurationWizard());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ClearCache()
		{
			m_instance = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Save()
		{
			// Reading Instance loads the settings first if the cache is empty.
			m_settings.SetSettings(Instance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Settings()
		{
			m_settings = new Settings();
			// Clearing here makes the next Instance read fetch the settings again instead of
			// reusing the object cached before the open.
			Context.Opened += new Context.EnvironmentChangedEvent((KBModel Model) => m_instance = null);
		}
	}	
} 
