/*
 * Declares the "MasterPage" property, which holds a web panel reference, and exposes it as a
 * singleton along with its PropDefinition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class MasterPageObjectProperty : Property<WebPanelReference>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        public static MasterPageObjectProperty Instance { get; private set; }
        static MasterPageObjectProperty()
        {
            Instance = new MasterPageObjectProperty();
        }
        private MasterPageObjectProperty() : base("MasterPage", WBP.MasterPage_DisplayName)
        {
        }
    }
}
