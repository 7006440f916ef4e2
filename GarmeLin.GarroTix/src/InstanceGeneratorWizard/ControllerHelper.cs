/*
 * Static helpers for the instance generator wizard, each reading the model's general settings or
 * handling preview failures. One builds a style object from the theme referenced in those
 * settings, one returns the design system family as text, and one logs an exception and returns
 * fallback HTML.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.WorkWithDevices;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix.InstanceGeneratorWizard
{
    public static class ControllerHelper
    {
        //Meteu o calc aqui para ele usar o tema selecionado na geral
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StyleObject GetStyleObject(KBModel model) => new StyleObject(SELDAZOGeneralSettings.Get(model).GetPropertyValue<KBObjectReference>(ResponsiveWebThemeProperty.Instance.Name).GetKBObject(model));
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetDesingSystemFamily(KBModel model) => DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)).ToString();
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NoPreviewAvaiable(Exception ex)
        {
            // Logs against Context.Model, not a model passed in by the caller.
            ErrorHandler.ExceptionToAllLogs(ex, Context.Model);
            // The same fixed heading is returned whatever the exception was.
            return "<h1> No preview available </h1>";
        }

    }
}
