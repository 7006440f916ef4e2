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
            // Both checks read the same family setting, so at most one of them can be true for a
            // model.
            return DesignSystemFamilyProperty.Instance.GetValue(K2BGeneralSettings.Get(model)) == DesignSystemFamily.Orion;
        }
        public static bool IsUsingAriesInteraction(KBModel model)
        {
            return DesignSystemFamilyProperty.Instance.GetValue(K2BGeneralSettings.Get(model)) == DesignSystemFamily.Aries;
        }
    }
}
