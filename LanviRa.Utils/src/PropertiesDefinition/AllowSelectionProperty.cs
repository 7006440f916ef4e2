/*
 * Declares a boolean property stored under the key "AllowSelection", shared through one static
 * Instance field.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class AllowSelectionProperty : Property<bool>
    {
        public AllowSelectionProperty() : base("AllowSelection", "Allow selection") { }

        public static readonly AllowSelectionProperty Instance = new AllowSelectionProperty();
    }
}
