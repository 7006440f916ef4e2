/*
 * Loads the design system wizard configuration from a version settings store on first use and
 * repairs each loaded list entry with FixReadValues. If nothing is stored, it falls back to a new
 * default object. The result is cached until ClearCache runs or a model opens. Save writes the
 * cached object back, loading it first if needed.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using static LanviRa.Utils.Settings;

namespace Jalnora.SELDAZO.Common
{
	public class DesignSystemCfgSettings : VersionSettings
	{
		private static DesignSystemCfgSettings m_settings;
		private static DesignSystemConfigurationWizard m_instance;

		public static DesignSystemConfigurationWizard Instance
		{
			get
			{
				if(m_instance == null)
				{
					m_instance = m_settings.GetSettings<DesignSystemConfigurationWizard>();
					if(m_instance != null)
					{
						if(m_instance.SelectedSizes != null)
						{
							// Each entry is replaced by its FixReadValues result, cast back to the
							// element type, in a new list.
							m_instance.SelectedSizes = new List<DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes
								.Select(x => (DesignSystemConfigurationWizard.SizableElement)x.FixReadValues()));
						}
						if(m_instance.LayoutElements != null)
						{
							m_instance.LayoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements
								.Select(x => (DesignSystemConfigurationWizard.LayoutItem)x.FixReadValues()));
						}
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(m_instance.ColorScheme.ChangedColors
							.Select(x =>
							{
								return x.FixReadValues();
							})		
						);
					}
				}
				// Reached when the store held nothing, so callers get a default object that Save
				// can persist.
				if(m_instance == null)
				{
					m_instance = new DesignSystemConfigurationWizard();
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
			m_settings.SetSettings(Instance);
		}

		static DesignSystemCfgSettings()
		{
			m_settings = new DesignSystemCfgSettings();
			// Clearing the cache here makes the next Instance read reload from the store.
			Context.Opened += Model => m_instance = null;
		}
	}
}
