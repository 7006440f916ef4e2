/*
 * Defines the AddItemCaption string property, grouped under the dynamic combo box category. It has
 * a fixed default string, and AddItemPropertiesResolver decides its visibility, so it shows only
 * while adding items is both allowed and enabled.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemCaptionProperty : Property<string>
    {
        protected AddItemCaptionProperty(IControlInfoResolverProxy proxy) : base("AddItemCaption", "AddItemCaption")
        {
            DefaultValue = "K2BT_EnhancedComboAddItemCaption";
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new AddItemPropertiesResolver(proxy);
        }
    }
}
