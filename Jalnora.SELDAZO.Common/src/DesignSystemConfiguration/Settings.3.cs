/*
 * Gives static access to one cached wizard settings object: Instance loads it through the shared
 * m_settings on first read, falling back to a new default, ClearCache drops the cache so the next
 * read reloads, and Save writes the current object back.
 */
using Jalnora.Common.Properties;

using LanviRa.Utils;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.DesignSystemConfiguration
{
    public partial class Settings : VersionSettings
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Settings()
        {
            m_settings = new Settings();
        }

        public static LanviRa.Utils.Settings.DesignSystemConfigurationWizard Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (m_instance == null)
                {m_instance = m_settings.GetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>();}
                // Covers GetSettings returning null, so Instance never returns null.
                if (m_instance == null)
                { m_instance = new LanviRa.Utils.Settings.DesignSystemConfigurationWizard(); }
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
            // Reads through Instance, so after ClearCache this reloads stored values, or a
            // default, before writing.
            m_settings.SetSettings<LanviRa.Utils.Settings.DesignSystemConfigurationWizard>(Instance);
        }
    }
}
