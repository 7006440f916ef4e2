// Stand-in for Microsoft.Web.Administration: a configuration element with attributes and child elements.
using System.Collections.Generic;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        public Dictionary<string, ConfigurationElement> ChildElements { get; } = new Dictionary<string, ConfigurationElement>();
        public Dictionary<string, ConfigurationAttribute> Attributes { get; } = new Dictionary<string, ConfigurationAttribute>();
    }
}
