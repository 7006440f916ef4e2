/*
 * Provides the default layout for a responsive, non master-detail work-with element: a reference
 * to the ResponsiveWorkWithLayout web panel in GarroTixSettings. Four layout resolvers split on
 * responsive generation and on EditMode being "Master Detail". Because each pairs a negation or
 * equality differently, exactly one of them is visible for a given element.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
    internal class WorkWithAbstractLayoutResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternInstance newPart = element.Instance as PatternInstance;

            value = null;

            // When no panel is configured, value stays null and the method reports no default.
            WebPanel abstractLayout = GarroTixSettings.Get(newPart.Model).Layout.ResponsiveWorkWithLayout;
            if (abstractLayout != null)
            {
                // The reference is built from the panel's key.
                value = new KBObjectReference(abstractLayout.Key);
            }
            
            return (value != null);
        }

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            // Responsive generation with any EditMode other than "Master Detail"; the
            // master-detail case belongs to WorkWithMasterDetailAbstractLayoutResolver.
            return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties) &&
                   element.Attributes["EditMode"].ToString() != "Master Detail";
        }

        public string[] GetDependencies()
        {
            // Names webFormDefaults and EditMode; EditMode is the attribute IsVisible compares.
            return new string[] { "webFormDefaults", "EditMode" };
        }
    }
}
