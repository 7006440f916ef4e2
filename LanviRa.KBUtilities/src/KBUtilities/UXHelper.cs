/*
 * Tells which design system family the model's general settings select. Each method reads the
 * family property from the settings and compares it with one family, so both return false for any
 * other family.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace LanviRa.KBUtilities
{
    public static class UXHelper
    {
        public static bool IsUsingOrionInteraction(KBModel model)
        {
            return DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) == DesignSystemFamily.SELDAZOOrion;
        }
        public static bool IsUsingAriesInteraction(KBModel model)
        {
            return DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model)) == DesignSystemFamily.SELDAZOAries;
        }
    }
}
