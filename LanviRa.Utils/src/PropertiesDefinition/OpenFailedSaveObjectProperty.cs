/*
 * Declares a boolean version-level property "K2BT_OpenFailedSaveObject" under the LanviRa
 * category, defaulting to false, and shares it through a singleton.
 */
using Artech.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class OpenFailedSaveObjectProperty : Property<bool>
    {
        public static readonly OpenFailedSaveObjectProperty Instance = new OpenFailedSaveObjectProperty();

        private OpenFailedSaveObjectProperty() : base("K2BT_OpenFailedSaveObject", DisplayName: "Open generated objects that fail to be saved")
        {
            Category = Categories.LanviRa;
            IsVersionProperty = true;
            DefaultValue = false;
        }
    }

}
