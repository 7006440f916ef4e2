/*
 * Holds category path strings used to group properties; backslashes separate the nesting levels,
 * so Layout sits inside the LanviRa group.
 */
namespace LanviRa.Utils.PropertiesDefinition
{
    public class Categories
    {
        public const string LanviRa = "item\\SELDAZO Tools";
        public const string Layout = "item\\SELDAZO Tools\\Layout";
        public const string DynamicComboboxLanviRa = "item\\Dynamic combo box LanviRa";
        public const string Form = "owner\\Form";
        public const string Appearance = "owner\\Appearance";
        public const string Report = "item\\Report";
    }
}
