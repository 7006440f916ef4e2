/*
 * Declares one shared web panel reference property that holds the default master page. Callers use
 * Instance to read or write values, or PropertyDefinition to obtain its definition.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{

    /// <summary>
    /// Web panel reference for the model's default master page, stored under "idMASTER_PAGE".
    /// </summary>
    public class MasterPageEnvironmentProperty : Property<WebPanelReference>
    {
        public static PropDefinition PropertyDefinition
        {
            get
            {
                return Instance.Definition;
            }
        }

        public static MasterPageEnvironmentProperty Instance { get; private set; }
        /// <summary>
        /// The static constructor sets Instance before any static member is used, so
        /// PropertyDefinition never reads it as null. The private setter keeps outside code from
        /// replacing it.
        /// </summary>
        static MasterPageEnvironmentProperty()
        {
            Instance = new MasterPageEnvironmentProperty();
        }
        /// <summary>
        /// Sets only the key and display name; no category or default is assigned here.
        /// </summary>
        private MasterPageEnvironmentProperty() : base("idMASTER_PAGE", MODEL.DefaultMasterPage_DisplayName)
        {
        }
    }
}
