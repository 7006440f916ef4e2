/*
 * Reads settings from a separately loaded assembly through reflection, so the settings are
 * available without a compile-time reference to it. The static constructor searches the current
 * AppDomain for that assembly, gets its GlobalSettings type and caches one MethodInfo per public
 * static getter. Each public wrapper then invokes its cached method with the model as the only
 * argument and casts the result. A missing assembly, type or method therefore gives null, or false
 * for the two bool settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Entities
{
    public static class GlobalSettings
    {
        /// <summary>
        /// Null when the assembly is not loaded or does not contain the named type; every field
        /// below then stays null too.
        /// </summary>
        private static readonly Type m_GlobalSettingsClass;
        /// <summary>
        /// Each field caches one public static method of the external class. A field stays null
        /// when that method is absent, and the matching wrapper then returns null or false.
        /// </summary>
        private static readonly MethodInfo m_GetBacNameStructure, m_GetContextVariables,
            m_GetBusinessAnalysisViewImage, m_GetBusinessAnalysisViewImageName, m_GetLayoutContentViewImage, m_GetGridViewImage, m_GetCalendarViewImage,
            m_GetGridViewImageName, m_GetShowReportInPopup, m_GetGeneratedReportObjectNameFormat, m_GetExportLayout,
            m_GetExportStandardAction, m_GetExportCsvStandardAction, m_GetImportFromCsvStandardAction,
            m_GetReportLayout, m_GetReportEnabled;


        /// <summary>
        /// Runs once, before the first wrapper call, so the lookup cost is paid only once per
        /// AppDomain.
        /// </summary>
        static GlobalSettings()
        {
            //	Get the info from the Patterns package!!! 
            try
            {
                //	Now let's try to get the actual assembly
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstThat(x => x.GetName().Name == "GarmeLin.GarroTix");

                //	Just do it if the package is actually loaded in the Genexus environment.
                if (assembly != null)
                {
                    //		Let's get the class.
                    string typeName = "GarmeLin.GarroTix.GlobalSettings";
                    // Type.GetType returns null for an unknown type name rather than throwing,
                    // which is why each GetMethod below uses the null-conditional operator.
                    m_GlobalSettingsClass = assembly.GetType(typeName);

                    // GetMethod with only Static and Public flags ignores instance and non-public
                    // methods. If the name is overloaded it throws AmbiguousMatchException, which
                    // the catch below handles, leaving this field and all later ones null.
                    m_GetBacNameStructure =
                        m_GlobalSettingsClass?.GetMethod("GetBusinessAnalysisComponentNameStructure", BindingFlags.Static | BindingFlags.Public);
                    m_GetContextVariables = m_GlobalSettingsClass?.GetMethod("GetContextVariables", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetBusinessAnalysisViewImage = m_GlobalSettingsClass?.GetMethod("GetBusinessAnalysisViewImage", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetBusinessAnalysisViewImageName = m_GlobalSettingsClass?.GetMethod("GetBusinessAnalysisViewImageName", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetLayoutContentViewImage = m_GlobalSettingsClass?.GetMethod("GetLayoutContentViewImage", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetGridViewImage = m_GlobalSettingsClass?.GetMethod("GetGridViewImage", BindingFlags.Static | BindingFlags.Public);
                    m_GetCalendarViewImage = m_GlobalSettingsClass?.GetMethod("GetCalendarViewImage", BindingFlags.Static | BindingFlags.Public);
                    m_GetGridViewImageName = m_GlobalSettingsClass?.GetMethod("GetGridViewImageName", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetShowReportInPopup = m_GlobalSettingsClass?.GetMethod("GetShowReportInPopup", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetGeneratedReportObjectNameFormat = m_GlobalSettingsClass?.GetMethod("GetGeneratedReportObjectNameFormat", 
                        BindingFlags.Static | BindingFlags.Public);
                    m_GetExportLayout =
                        m_GlobalSettingsClass?.GetMethod("GetExportLayout", BindingFlags.Static | BindingFlags.Public);
                    m_GetExportStandardAction =
                        m_GlobalSettingsClass?.GetMethod("GetExportStandardAction", BindingFlags.Static | BindingFlags.Public);
                    m_GetExportCsvStandardAction =
                        m_GlobalSettingsClass?.GetMethod("GetExportCsvStandardAction", BindingFlags.Static | BindingFlags.Public);
                    m_GetImportFromCsvStandardAction =
                        m_GlobalSettingsClass?.GetMethod("GetImportFromCsvStandardAction", BindingFlags.Static | BindingFlags.Public);
                    m_GetReportLayout =
                        m_GlobalSettingsClass?.GetMethod("GetReportLayout", BindingFlags.Static | BindingFlags.Public);
                    m_GetReportEnabled =
                        m_GlobalSettingsClass?.GetMethod("GetReportEnabled", BindingFlags.Static | BindingFlags.Public);
                }
            }
            catch (Exception e)
            {
                // The exception is logged, not rethrown, so type initialization still succeeds and
                // the wrappers keep working with whatever fields were set before the failure.
                ErrorHandler.ExceptionToAllLogs(e, Context.Model);
            }
        }

        public static string GetBusinessAnalysisComponentNameStructure(KBModel model)
        {
            // The first Invoke argument is null because the target is static. The as cast also
            // turns a result of another type into null rather than throwing.
            return m_GetBacNameStructure?.Invoke(null, new object[] { model }) as string;
        }

        public static Image GetBusinessAnalysisViewImage(KBModel model)
        {
            return m_GetBusinessAnalysisViewImage?.Invoke(null, new object[]{model}) as Image;
        }

        public static string GetBusinessAnalysisViewImageName(KBModel model)
        {
            return m_GetBusinessAnalysisViewImageName?.Invoke(null, new object[]{model}) as string;
        }

        public static Image GetLayoutContentViewImage(KBModel model)
        {
            return m_GetLayoutContentViewImage?.Invoke(null, new object[]{model}) as Image;
        }

        public static Image GetGridViewImage(KBModel model)
        {
            return m_GetGridViewImage?.Invoke(null, new object[]{model}) as Image;
        }

        public static Image GetCalendarViewImage(KBModel model)
        {
            return m_GetCalendarViewImage?.Invoke(null, new object[]{model}) as Image;
        }

        public static string GetGridViewImageName(KBModel model)
        {
            return m_GetGridViewImageName?.Invoke(null, new object[]{model}) as string;
        }

        public static bool GetShowReportInPopup(KBModel model)
        {
            // When the method is absent this guard returns false, so the null-conditional on the
            // next call never short-circuits.
            if (m_GetShowReportInPopup == null)
                return false;

            return (bool) m_GetShowReportInPopup?.Invoke(null, new object[] { model });
        }

        public static IEnumerable<IContextVariable> GetContextVariables(KBModel model)
        {
            // The result must implement IEnumerable<IContextVariable>; any other return type
            // yields null, just as a missing method does.
            return m_GetContextVariables?.Invoke(null, new object[] { model }) as IEnumerable<IContextVariable>;
        }

        public static SDT GetContextSDT(KBModel model, string varName)
        {
            // Matches the name case-insensitively with invariant culture, so "myvar" finds
            // "MyVar". The result is null when there are no context variables, no name matches, or
            // the matching variable's type is not an SDT.
            return (GetContextVariables(model)?.FirstThat((x) => x.Name.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))?.Type as SDT;
        }

        public static Procedure GetExportLayout(KBModel model)
        {
            return m_GetExportLayout?.Invoke(null, new object[]{model}) as Procedure;
        }

        public static string GetGeneratedReportObjectNameFormat(KBModel model)
        {
            return m_GetGeneratedReportObjectNameFormat?.Invoke(null, new object[] {model}) as string;
        }

        public static IExportToExcel GetExportStandardAction(KBModel model)
        {
            return m_GetExportStandardAction?.Invoke(null, new object[]{model}) as IExportToExcel;
        }

        public static IExportToCsv GetExportCsvStandardAction(KBModel model)
        {
            return m_GetExportCsvStandardAction?.Invoke(null, new object[] { model }) as IExportToCsv;
        }

        public static IImportAction GetImportFromCsvStandardAction(KBModel model)
        {
            return m_GetImportFromCsvStandardAction?.Invoke(null, new object[] { model }) as IImportAction;
        }

        public static Procedure GetReportLayout(KBModel model)
        {
            return m_GetReportLayout?.Invoke(null, new object[] { model }) as Procedure;
        }

        public static bool GetReportEnabled(KBModel model)
        {
            // Same guard as in GetShowReportInPopup: false is returned when the external method
            // could not be bound.
            if (m_GetReportEnabled == null)
                return false;

            return (bool) m_GetReportEnabled?.Invoke(null, new object[] { model });
        }
    }
}
