/*
 * Chooses default theme and UX interaction names from the general settings. Responsive callers get
 * names that depend on the default UX configuration, and others get the fixed HTML defaults.
 */
using static LanviRa.Utils.Constants;
using LanviRa.Utils.ThemesManagement;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using System.Collections.Concurrent;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
	public static class ThemesCache
	{
		private static string _defaultResponsive
		{
			get
			{
                // While the setting is still at its default, the base theme name is returned
                // without checking which configuration that default is.
                if (DefaultUxConfigurationProperty.Instance.IsDefault(SELDAZOGeneralSettings.Instance))
                    return Definitions.DefaultThemeName;

				if(SELDAZOGeneralSettings.DefaultUXConfiguration != DefaultUXConfiguration.SELDAZOFlat)
				{
					return Definitions.DefaultThemeName;
                }
				return LanviRa.Utils.Constants.DefaultThemes.FlatTheme;
            }
		}

		private static string _defaultResponsiveUXInteraction
		{
			get
			{
                // An unset configuration returns DefaultThemeName here. A set configuration other
                // than Flat returns DefaultUXInteraction as a string, and Flat returns the flat
                // theme name.
                if (DefaultUxConfigurationProperty.Instance.IsDefault(SELDAZOGeneralSettings.Instance))
                    return Definitions.DefaultThemeName;

                if (SELDAZOGeneralSettings.DefaultUXConfiguration != DefaultUXConfiguration.SELDAZOFlat)
				{
					return Definitions.DefaultUXInteraction.ToString();
				}
				return LanviRa.Utils.Constants.DefaultThemes.FlatTheme;
			}
		}

		public static string GetDefaultTheme(bool isResponsive)
		{
			return isResponsive ? _defaultResponsive : Definitions.DefaultUIHTML;
		}

		public static string GetDefaultUXInteraction(bool isResponsive)
		{
			return isResponsive ? _defaultResponsiveUXInteraction : Definitions.DefaultUIHtmlInteraction.ToString();
		}
	}
}
