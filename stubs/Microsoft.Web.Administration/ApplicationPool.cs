// Stand-in for Microsoft.Web.Administration: an IIS application pool.
namespace Microsoft.Web.Administration
{
    public class ApplicationPool : ConfigurationElement
    {
        public ApplicationPool(string name)
        {
            Name = name;
            ChildElements.Add("processModel", new ConfigurationElement());
        }

        public string Name { get; }
        public ApplicationPoolProcessModel ProcessModel { get; } = new ApplicationPoolProcessModel();
    }
}
