/*
 * Defaults the tab class to "Tab" and shows it only in one case. The entity manager must define
 * its UI in components, the element must distribute its components as tabs, and the tab code must
 * not be included in the URL. Both properties read by the visibility test are declared as
 * dependencies.
 */
using Artech.Common.Properties;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	public class ComponentsTabClassResolver : ComponentsResolverBase, IVisibleResolver, IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = "Tab";
            return true;
        }

        #endregion

        #region IResolver Members

        public string[] GetDependencies()
        {
            return new string[] { PropertiesNames.COMPONENT_DISTRIBUTION, PropertiesNames.TAB_CODE_INCLUDED_IN_URL};
        }

        public bool IsVisible(IPropertyBag properties)
        {
            var el = GetPatternElement(properties);
            // Turning on tab code in URL hides this property even for a tabs distribution.
            return GetEntityManagerElement(el).Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENTS_UI_GENERATION) == UIGeneration.DefinedInComponents && el.Attributes.GetPropertyValue<string>(PropertiesNames.COMPONENT_DISTRIBUTION) == ComponentsDistribution.Tabs && !(el.Attributes.GetPropertyValue<bool>(PropertiesNames.TAB_CODE_INCLUDED_IN_URL));
        }

        #endregion
    }
}
