/*
 * Picks the default webFormDefaults value. It returns "Responsive Web Design" when the model's
 * design system family counts as responsive, and "Previous versions compatible" otherwise.
 * IsResponsive is public and static, and reads only the model's general settings.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.Common.Resolvers;

namespace GarmeLin.GarroTix.Editor
 {
    public class WebFormDefaultsResolver : IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternInstance newPart = element.Instance as PatternInstance;

            value = null;
            // Without a model, no default is produced and the method returns false.
            if (newPart.Model != null)
            {
                // For example, a family that DesignSystemFamilyProperty.IsResponsive accepts
                // yields "Responsive Web Design". TabsFiltersRenderResolver shows its property
                // only for the other value.
                value = (IsResponsive(newPart.Model) ? "Responsive Web Design" : "Previous versions compatible");
            }
            
            return (value != null);
        }

        public static bool IsResponsive(KBModel model)
        {
            // The family comes from SELDAZOGeneralSettings, and the responsive decision is left to
            // DesignSystemFamilyProperty.IsResponsive.
            DesignSystemFamily coreDefaults = DesignSystemFamilyProperty.Instance.GetValue(SELDAZOGeneralSettings.Get(model));
            return DesignSystemFamilyProperty.IsResponsive(coreDefaults);
        }

        public string[] GetDependencies()
        {
            return null;
        }


        #endregion
    }
}
