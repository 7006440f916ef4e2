/*
 * Declares the EnableAddItem flag, off by default. It governs whether the other add-item
 * properties show.
 */
using Artech.Common.Properties;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class EnableAddItemProperty : Property<bool>
    {
        /// <summary>
        /// The name under which AddItemPropertiesResolver reads the flag from the bag.
        /// </summary>
        internal static readonly string PropertyName = "EnableAddItem";

        protected EnableAddItemProperty(IControlInfoResolverProxy proxy) : base(PropertyName, PropertyName)
        {
            DefaultValue = false;
            Category = "item\\Dynamic combo box LanviRa";
            // While the property is hidden, reads return the default false. A control type without
            // add item therefore reports the flag as off, even if true was stored.
            ReturnDefault = ReturnDefaultOption.WhenInvisible;
            VisibleResolver = new EnableAddItemVisibleResolver(proxy);
        }
    }
}
