/*
 * Loads the common assembly from the install directory and caches the ThemeStyle type and its
 * Entity and Parent properties, so callers can assign them through reflection. Any failure while
 * loading is swallowed and leaves the cached members null. After that, both setters do nothing.
 */
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Themes;
using System;
using System.Reflection;
using System.IO;

namespace LanviRa.Utils.ThemeChanges
{
    public static class ThemeStyleReflected
    {
        private static readonly Type m_themeStyleClass;
        private static readonly PropertyInfo m_entityProperty;
        private static readonly PropertyInfo m_parentProperty;
   
        static ThemeStyleReflected()
        {
            string assemblyPath = Path.Combine(Context.InstallDirectory, "Artech.Genexus.Common.dll");
            try
            { 
                // Any exception from loading, such as a missing file, is caught below and leaves
                // every cached member null.
                Assembly assembly = Assembly.LoadFrom(assemblyPath); 
                if (assembly != null)
                {
                    string typeName = "Artech.Genexus.Common.Objects.Themes.ThemeStyle";
                    m_themeStyleClass = assembly.GetType(typeName);
                    m_entityProperty = m_themeStyleClass?.GetProperty("Entity");
                    m_parentProperty = m_themeStyleClass?.GetProperty("Parent");
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Does nothing if the Entity property could not be resolved. Otherwise it assigns
        /// themeClass through reflection.
        /// </summary>
        public static void SetEntity(ThemeStyle style, ThemeClass themeClass)
        {
            m_entityProperty?.SetValue(style, themeClass);
        }

        /// <summary>
        /// Does nothing if the Parent property could not be resolved.
        /// </summary>
        public static void SetParent(ThemeStyle style, ThemeStyle parent)
        {
            m_parentProperty?.SetValue(style, parent);
        }
    }
}
