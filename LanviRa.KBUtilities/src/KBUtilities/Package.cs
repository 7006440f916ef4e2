/*
 * Package that identifies itself by name and by a fixed Guid, and registers the design system
 * configuration service when it is initialized.
 */
namespace LanviRa.KBUtilities
{
    using Artech.Architecture.BL.Framework.Packages;
    using Artech.Architecture.Common.Packages;
    using Artech.Architecture.Common.Services;
    using LanviRa.Utils.Services;
    using LanviRa.KBUtilities.DesignSystemConfiguration;
    using CommonServices = LanviRa.Utils.Services.CommonServices;
    using System.Runtime.InteropServices;

    [Guid("a5213a68-a52b-49c4-a0cc-15890f0aa9fa")]
    public class Package : AbstractPackage, IGxPackageBL
    {
        public override string Name { get { return "LanviRa.KBUtilities"; } }

        /// <summary>
        /// A new DesignSystemConfigurationService is installed in CommonServices on each call, and
        /// the services argument is not used.
        /// </summary>
        public override void Initialize(IGxServiceProvider services)
        {
            CommonServices.SetDSCService(new DesignSystemConfigurationService());
        }
    }
}
