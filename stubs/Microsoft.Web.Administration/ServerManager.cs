// Stand-in for Microsoft.Web.Administration: the IIS server configuration (held in memory; a machine without IIS has no pools).
namespace Microsoft.Web.Administration
{
    public class ServerManager
    {
        /// <summary>The pools every ServerManager sees (what the IIS configuration would hold).</summary>
        public static ApplicationPoolCollection ConfiguredPools { get; } = new ApplicationPoolCollection();

        public ApplicationPoolCollection ApplicationPools => ConfiguredPools;
    }
}
