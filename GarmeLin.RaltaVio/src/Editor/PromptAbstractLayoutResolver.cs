/*
 * Reads RaltaVioSettings for the element's model and wraps Layout.ResponsivePromptLayout in a new
 * KBObjectReference. Visibility is the IsGeneratingResponsive check, the inverse of
 * PromptLayoutResolver, so for a given property set exactly one of the two is visible.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
    /// <summary>
    /// Responsive counterpart of PromptLayoutResolver. It defaults to the responsive prompt layout
    /// from RaltaVio settings.
    /// </summary>
    internal class PromptAbstractLayoutResolver : IDefaultResolver, IVisibleResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PropertyManager pm = (properties) as PropertyManager;
            PatternInstanceElementAttributes attribute = pm.Owner as PatternInstanceElementAttributes;
            PatternInstance pi = attribute.Element.Instance as PatternInstance;
            // Because a new reference is always constructed, value is never null and the method
            // always returns true.
            value = new KBObjectReference(RaltaVioSettings.Get(pi.Model).Layout.ResponsivePromptLayout);
            return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return ResolversHelper.IsGeneratingResponsive(properties);
        }
    }
}
