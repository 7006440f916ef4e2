/*
 * Extends EnableAddItemVisibleResolver so that add-item detail properties show only when the
 * EnableAddItem option itself could show and is switched on.
 */
using Artech.Common.Properties;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class AddItemPropertiesResolver : EnableAddItemVisibleResolver
    {
        public AddItemPropertiesResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        public override string[] GetDependencies()
        {
            // EnableAddItem is appended so that turning the flag on or off makes visibility be
            // evaluated again.
            return base.GetDependencies().Append(EnableAddItemProperty.PropertyName).ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // The base check runs first. For a control type without add item, the EnableAddItem
            // value is never read.
            return base.IsVisible(properties) && properties.GetPropertyValue<bool>(EnableAddItemProperty.PropertyName);
        }
    }
}
