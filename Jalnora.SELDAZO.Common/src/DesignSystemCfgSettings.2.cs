/*
 * Lazily loads and caches one DesignSystemConfigurationWizard from a shared
 * DesignSystemCfgSettings store. The first Instance read after a reset fetches the stored object
 * and runs its color, layout and size entries through FixReadValues, or builds a new default when
 * nothing is stored. ClearCache and the Context.Opened handler both drop the cache, so the next
 * read loads again. Save writes whatever Instance returns back to the store.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using LanviRa.Utils;
namespace Jalnora.SELDAZO.Common
{
	public partial class DesignSystemCfgSettings : VersionSettings
	{
		private static DesignSystemCfgSettings m_settings;

		private static DesignSystemConfigurationWizard m_instance;

		public static DesignSystemConfigurationWizard Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (m_instance == null)
				{
					m_instance = m_settings.GetSettings<DesignSystemConfigurationWizard>();
					if (m_instance != null)
					{
						// Each list is rebuilt from the FixReadValues results, so its entries are
						// replaced by whatever that call returns.
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(Enumerable.Select<HtmlColorMap, HtmlColorMap>(m_instance.ColorScheme.ChangedColors, (HtmlColorMap x) => x.FixReadValues()));
						if (m_instance.LayoutElements != null)
						{
							m_instance.LayoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>(Enumerable.Select<DesignSystemConfigurationWizard.LayoutItem, DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements, (DesignSystemConfigurationWizard.LayoutItem x) => (DesignSystemConfigurationWizard.LayoutItem)x.FixReadValues()));
						}
						if (m_instance.SelectedSizes != null)
						{
							m_instance.SelectedSizes = new List<DesignSystemConfigurationWizard.SizableElement>(Enumerable.Select<DesignSystemConfigurationWizard.SizableElement, DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes, (DesignSystemConfigurationWizard.SizableElement x) => (DesignSystemConfigurationWizard.SizableElement)x.FixReadValues()));
						}
					}
					else
					{
						m_instance = new DesignSystemConfigurationWizard();
					}
				}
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
			// Because Instance is read first, saving right after a cache reset loads from the
			// store, or saves a new default, before writing.
			m_settings.SetSettings(Instance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DesignSystemCfgSettings()
		{
			m_settings = new DesignSystemCfgSettings();
			Context.Opened += (Context.EnvironmentChangedEvent)delegate
			{
				m_instance = null;
			};
		}
	}
}
