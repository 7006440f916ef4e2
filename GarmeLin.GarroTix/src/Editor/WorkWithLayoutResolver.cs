/*
 * Provides the default layout for a non-responsive, non master-detail work-with element: a
 * reference to the WorkWithLayout web panel in GarroTixSettings. Its visibility is the complement
 * of WorkWithAbstractLayoutResolver for the responsive case, and it shares the same EditMode test.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
    internal class WorkWithLayoutResolver : IDefaultResolver, IResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstanceElement element = attributes.Element;
            PatternInstance newPart = element.Instance as PatternInstance;

            value = null;

            // Despite the variable name, this reads the non-responsive WorkWithLayout setting.
            WebPanel abstractLayout = GarroTixSettings.Get(newPart.Model).Layout.WorkWithLayout;
            // With no panel configured, value stays null and false is returned.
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
            // Visible only when responsive generation is off and EditMode is not "Master Detail".
            // The master-detail counterpart is WorkWithMasterDetailLayoutResolver.
            return !GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties) &&
                   element.Attributes["EditMode"].ToString() != "Master Detail";
        }

        public string[] GetDependencies()
        {
            // Same dependencies as the other three layout resolvers: webFormDefaults and EditMode.
            return new string[] { "webFormDefaults", "EditMode" };
        }
    }
}
