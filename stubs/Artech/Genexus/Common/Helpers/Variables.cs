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

        public static string Sdt(string name, Artech.Genexus.Common.Objects.SDT sdt, IDictionary<string, object> properties = null) => Sdt(name, sdt?.QualifiedNameString, properties);

        public static string BasedOnAttribute(string name, Artech.Genexus.Common.Objects.Attribute attribute, IDictionary<string, object> properties = null) => BasedOnAttribute(name, attribute?.QualifiedNameString, properties);

        public static string BasedOnDomain(string name, Artech.Genexus.Common.Objects.Domain domain, IDictionary<string, object> properties = null) => BasedOnDomain(name, domain?.QualifiedNameString, properties);

        public static string BusinessComponent(string name, string transactionName, IDictionary<string, object> properties = null) => Define(name, "BusinessComponent", transactionName, properties);

        public static string Extended(string name, string description, string dataType, IDictionary<string, object> properties = null) => Define(name, "ExtendedType", dataType, WithDescription(description, properties));

        /// <summary>The stored values of a variable's ControlType property.</summary>
        public static class ControlType
        {
            public const string VariableListRadioButton = "Radio Button";
        }

        /// <summary>The id of a variable's control in a web form: "v" and the name without '&amp;', in capitals.</summary>
        public static string VariableId(string name) => "v" + (name ?? string.Empty).TrimStart('&').ToUpperInvariant();

        /// <summary>The name written as a variable (with its leading '&amp;').</summary>
        public static string VariableName(string name) => name.VariableName();

        public static bool IsVariableName(string name) => name.IsVariableName();

        /// <summary>A variable of a plain data type, with the type's own length.</summary>
        public static string Basic(string name, string description, eDBType type) => Basic(name, description, type, null, null);

        /// <summary>A variable of a plain data type (with its length and decimals), a collection when isCollection.</summary>
        public static string Basic(string name, string description, eDBType type, int? length, int? decimals, bool? isCollection, IDictionary<string, object> dynamicParameters = null)
        {
            var properties = dynamicParameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(dynamicParameters);
            if (isCollection == true)
                properties["IsCollection"] = true;
            return Basic(name, description, type, length, decimals, properties);
        }

        /// <summary>A variable of a plain data type (with its length and decimals).</summary>
        public static string Basic(string name, string description, eDBType type, int? length, int? decimals = 0, IDictionary<string, object> dynamicParameters = null)
        {
            var properties = WithDescription(description, dynamicParameters);
            if (length != null)
                properties["Length"] = length;
            if (decimals != null)
                properties["Decimals"] = decimals;
            return Define(name, "Type", type.ToString(), properties);
        }

        private static IDictionary<string, object> WithDescription(string description, IDictionary<string, object> properties)
        {
            var result = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties);
            result["Description"] = description;
            return result;
        }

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
