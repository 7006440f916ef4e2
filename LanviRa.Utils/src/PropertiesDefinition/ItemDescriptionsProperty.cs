/*
 * Declares the property "ControlItemDescription" as a singleton; it holds an attribute-or-variable
 * reference for item descriptions.
 */
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class ItemDescriptionsProperty : Property<AttributeVariableReference>
    {
        public static readonly ItemDescriptionsProperty Instance = new ItemDescriptionsProperty();

        private ItemDescriptionsProperty() : base("ControlItemDescription", ATT.ItemDescriptions_DisplayName) { }
    }
}
