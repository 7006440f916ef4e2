// Stand-in for Microsoft.Web.Administration: the process model (identity) of an application pool.
namespace Microsoft.Web.Administration
{
    public class ApplicationPoolProcessModel
    {
        public ProcessModelIdentityType IdentityType { get; set; } = ProcessModelIdentityType.ApplicationPoolIdentity;
    }
}
