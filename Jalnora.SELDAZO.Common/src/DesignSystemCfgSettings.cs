/*
 * Loads the design-system wizard settings from a store created in the static constructor and
 * caches them on first read of Instance. If nothing is stored, a new default object is used.
 * Otherwise the color maps, layout items and selected sizes are each rebuilt from copies passed
 * through FixReadValues. ClearCache or the opening of any knowledge base model drops the cache, so
 * the next read reloads from the store.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using DesignSystemConfigurationWizard = LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

namespace Jalnora.SELDAZO.Common
{
	public class DesignSystemCfgSettings : VersionSettings
	{
		private static Settings m_settings;
		private static DesignSystemConfigurationWizard m_instance;

		private DesignSystemCfgSettings() : base("DesignSystemConfigurationWizard") { }

		public static DesignSystemConfigurationWizard Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = m_settings.GetSettings<DesignSystemConfigurationWizard>();
					if (m_instance == null)
					{
						m_instance = new DesignSystemConfigurationWizard();
					}
					else
					{
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(m_instance.ColorScheme.ChangedColors.Select(x => x.FixReadValues()));
						if (m_instance.LayoutElements != null)
						{
							m_instance.LayoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements.Select(x => (DesignSystemConfigurationWizard.LayoutItem)x.FixReadValues()));
						}
						if (m_instance.SelectedSizes != null)
						{
							m_instance.SelectedSizes = new List<DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes.Select(x => (DesignSystemConfigurationWizard.SizableElement)x.FixReadValues()));
						}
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
			// Going through Instance means a save with an empty cache first loads and fixes the
			// stored settings, or writes a fresh default object.
			m_settings.SetSettings(Instance);
		}

		static DesignSystemCfgSettings()
		{
			m_settings = new DesignSystemCfgSettings();
			// Resetting on every model open stops settings cached under an earlier model from
			// being returned afterwards.
			Context.Opened += delegate (KBModel Model)
			{
				m_instance = null;
			};
		}
	}
}
