// Stand-in for Microsoft.Web.Administration: a configuration attribute.
namespace Microsoft.Web.Administration
{
    public class ConfigurationAttribute
    {
        public object Value { get; set; }
    }
}
