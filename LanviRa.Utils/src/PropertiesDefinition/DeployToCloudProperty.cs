/*
 * Declares the cloud-deploy enum property "DEPLOY_CLOUD" as a lazily built singleton, adding a
 * description to the C# generator's display name.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class DeployToCloudProperty: Property<CSHARP.DeployToCloud_Enum>
    {
        private static DeployToCloudProperty m_Instance;

        public static DeployToCloudProperty Instance
        {
            get { return m_Instance; }
        }

        public static PropDefinition PropertyDefinition
        {
            get
            {
                return m_Instance.Definition;
            }
        }
        static DeployToCloudProperty()
        {
            m_Instance = new DeployToCloudProperty();
        }
        /// <summary>
        /// The Description set here replaces whatever text the base constructor left in place.
        /// </summary>
        private DeployToCloudProperty() : base("DEPLOY_CLOUD", CSHARP.DeployToCloud_DisplayName)
        {
            this.Description = "Deploys application to the cloud.";
        }
    }
}
