// Stand-in for the host IDE SDK: Artech.Genexus.Common.Helpers.Variables, which writes a variable's
// definition (name, what it is based on and its properties) as the plain XML text the stand-in uses.
using System.Collections.Generic;
using System.Xml.Linq;

namespace Artech.Genexus.Common.Helpers
{
    public static class Variables
    {
        public static string BasedOnAttribute(string name, string attributeName, IDictionary<string, object> properties = null) => Define(name, "Attribute", attributeName, properties);

        public static string BasedOnDomain(string name, string domainName, IDictionary<string, object> properties = null) => Define(name, "Domain", domainName, properties);

        public static string Sdt(string name, string sdtType, IDictionary<string, object> properties = null) => Define(name, "Sdt", sdtType, properties);

        private static string Define(string name, string kind, string basedOn, IDictionary<string, object> properties)
        {
            var variable = new XElement("Variable", new XAttribute("Name", name), new XAttribute(kind, basedOn ?? ""));
            if (properties != null)
                foreach (var property in properties)
                    variable.Add(new XElement("Property", new XAttribute("Name", property.Key), new XAttribute("Value", property.Value?.ToString() ?? "")));
            return variable.ToString(SaveOptions.DisableFormatting);
        }
    }
}
