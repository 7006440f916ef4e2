/*
 * Provides the default layout for a responsive master-detail work-with element: a reference to the
 * ResponsiveWorkWithTwoPaneLayout web panel from GarroTixSettings. It is visible only when
 * responsive generation is on and EditMode is exactly "Master Detail", so it never shows together
 * with WorkWithAbstractLayoutResolver.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
    internal class WorkWithMasterDetailAbstractLayoutResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternInstance newPart = element.Instance as PatternInstance;

            value = null;

            // The two-pane responsive panel is read from the Layout settings group.
            WebPanel abstractLayout = GarroTixSettings.Get(newPart.Model).Layout.ResponsiveWorkWithTwoPaneLayout;
            // An unconfigured panel leaves value null, so no default is reported.
            if (abstractLayout != null)
            {
                value = new KBObjectReference(abstractLayout.Key);
            }
            
            return (value != null);
        }

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            // Both conditions must hold. For example, responsive generation with EditMode "Master
            // Detail" shows this resolver and hides the other three.
            return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties) &&
                    element.Attributes["EditMode"].ToString() == "Master Detail";
        }

        public string[] GetDependencies()
        {
            // Lists webFormDefaults and EditMode; EditMode is the attribute compared in IsVisible.
            return new string[] { "webFormDefaults", "EditMode" };
        }
    }
}
