/*
 * Stores per-theme version numbers and an application logo reference as named properties on a
 * KBModel, and reads them back. Every theme method builds its key through ThemePropertyName, so
 * the list of names from GetAllResourcesPropertyNames matches the keys that SetThemeVersion writes
 * and GetThemeVersion reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.ThemesManagement;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public static class ModelThemeProperties
    {
        public static List<string> GetAllResourcesPropertyNames()
        {
            List<string> results = new List<string>();
            // One key per available theme, in the order the themes are listed; two themes with the
            // same StyleName give the same key twice.
            IEnumerable<string> themeNames = Definitions.GetAllAvailableThemes().Select(t => t.StyleName);
            foreach (string name in themeNames)
            {
                results.Add(ThemePropertyName(name));
            }
            return results;
        }
        public static void SetThemeVersion(KBModel model, string themeName, Version themeVersion)
        {
            // The version is stored as text, for example Version 1.2 is saved as "1.2".
            model.SetPropertyValue(ThemePropertyName(themeName), themeVersion.ToString());
        }

        public static Version GetThemeVersion(KBModel model, string name)
        {
            string version = model.GetPropertyValue<string>(ThemePropertyName(name));
            // A missing property gives 0.0, which any stored version compares greater than; stored
            // text that is not a valid version makes the Version constructor throw.
            if (version != null)
                return new Version(version);
            return new Version("0.0");
        }

        public static Image GetApplicationLogo(KBModel model)
        {
            var logoRef = model.GetPropertyValue<KBObjectReference>(ApplicationLogoPropertyName());
            // Null when no reference is stored or when the referenced object is not an Image.
            return logoRef?.GetKBObject(model) as Image;
        }

        public static string ThemePropertyName(string themeName)
        {
            // Theme names are concatenated unescaped, so each theme gets one key; for example
            // "Dark" gives "LanviRa_Theme_Dark_Version".
            return "LanviRa_Theme_" + themeName + "_Version";
        }

        public static string ApplicationLogoPropertyName()
        {
            return "LanviRa_ApplicationLogoReference";
        }
    }
}
