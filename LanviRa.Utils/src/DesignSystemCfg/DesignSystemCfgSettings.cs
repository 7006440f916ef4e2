/*
 * Keeps the design-system wizard settings stored with the model, through a single VersionSettings
 * object under the DesignSystemConfigurationWizard key. Instance loads them lazily, creates empty
 * settings when none are stored, and normalises the loaded color, layout and size entries with
 * FixReadValues. The cache is dropped whenever a model is opened or ClearCache is called, and Save
 * writes the cached settings back.
 */
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils.DesignSystemCfg
{
	public class DesignSystemCfgSettings : VersionSettings
	{
		private static readonly DesignSystemCfgSettings m_settings = new DesignSystemCfgSettings();
		private static Settings.DesignSystemConfigurationWizard m_instance;

	    private DesignSystemCfgSettings()
	        : base("DesignSystemConfigurationWizard")
	    {
	        // Forgets the cached settings when a model is opened, so the next read of Instance
	        // loads that model's values.
	        Context.Opened += model => m_instance = null;
	    }

		public static Settings.DesignSystemConfigurationWizard Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = m_settings.GetSettings<Settings.DesignSystemConfigurationWizard>();
					if (m_instance == null)
					{
						m_instance = new Settings.DesignSystemConfigurationWizard();
					}
					else
					{
						// Each list is rebuilt from the FixReadValues results. LayoutElements is
						// checked first because it can be null after loading.
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(m_instance.ColorScheme.ChangedColors.Select(x => x.FixReadValues()));
						if (m_instance.LayoutElements != null)
						{
							m_instance.LayoutElements = new List<Settings.DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements.Select(x => (Settings.DesignSystemConfigurationWizard.LayoutItem)x.FixReadValues()));
						}
						m_instance.SelectedSizes = new List<Settings.DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes.Select(x => (Settings.DesignSystemConfigurationWizard.SizableElement)x.FixReadValues()));
					}
				}
				return m_instance;
			}
		}

		/// <summary>
		/// Copies each property of the given sizable items into the settings, skipping unchanged
		/// ones when changedOnly is set, and each stored entry holds a clone of the property. For a
		/// CSS variable of the item's variable id, the element name is cleared. Otherwise, every
		/// synchronised selector that is not preview-only gets its own entry as well, keyed by that
		/// selector and its property type and filled through MapValues.
		/// </summary>
		public static void LoadThemeSettings(IEnumerable<SizableItem> SelectedSizes, bool changedOnly)
		{
			foreach (var sizableItem in SelectedSizes)
			{
				foreach (CfgProperty change in sizableItem.CfgProperty.PropertiesToSet)
				{
					if (!changedOnly || change.Changed())
					{
						var sizableElement = DesignSystemCfgSettings.Instance.GetOrAddSizableElement(sizableItem.SelectorType, sizableItem.SelectorId, sizableItem.VariableId, change);
						sizableElement.DefaultValueVariableId = sizableItem.DefaultValueVariableId;
						sizableElement.CfgProperty = change.Clone();
						if (change.IsCssVariable(sizableItem.VariableId))
						{
							sizableElement.Name = null;
						}
						else
						{
							foreach (var s in sizableItem.SynchedSelectors(change.Type).Where(x => !x.PreviewOnly))
							{
								var p = CfgProperty.Create(s.PropertyType, sizableItem.DefaultValueVariableId);
								sizableElement = DesignSystemCfgSettings.Instance.GetOrAddSizableElement(s.SelectorType, s.SelectorId, sizableItem.VariableId, p);
								sizableElement.DefaultValueVariableId = sizableItem.DefaultValueVariableId;
								sizableElement.CfgProperty = change.Clone();
								sizableElement.MapValues(s);
							}
						}
					}
				}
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
		
	}
}
