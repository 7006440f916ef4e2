// Stand-in for the host IDE SDK: reads variable definitions written as XML (a Variables element of Variable elements) into a variables part.
using System;
using System.Linq;
using System.Xml.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

namespace Artech.Genexus.Common
{
    public static class VariableTransformation
    {
        /// <summary>The part's variables written as XML (see VariablesPart.Serialize).</summary>
        public static string ToXml<T>(VariablesPart part)
        {
            var writer = new System.IO.StringWriter();
            part.Serialize(writer);
            return writer.ToString();
        }

        /// <summary>Adds (or replaces) each variable the XML defines: by name, based on an attribute or domain, or of a type with length and decimals.</summary>
        public static void Deserialize<T>(string content, VariablesPart part)
        {
            foreach (XElement e in XElement.Parse(content).Descendants("Variable"))
            {
                string name = (string)e.Attribute("Name");
                Variable old = part.GetVariable(name);
                if (old != null)
                    part.Remove(old);
                var variable = new Variable(name, part);
                if (e.Attribute("Attribute") != null)
                    variable.AttributeBasedOn = Artech.Genexus.Common.Objects.Attribute.Get(part.Model, (string)e.Attribute("Attribute"));
                else if (e.Attribute("Domain") != null)
                    variable.DomainBasedOn = Domain.Get(part.Model, (string)e.Attribute("Domain"));
                else if (e.Attribute("Type") != null && Enum.TryParse((string)e.Attribute("Type"), true, out eDBType type))
                {
                    variable.Type = type;
                    variable.Length = (int?)e.Attribute("Length") ?? variable.Length;
                    variable.Decimals = (int?)e.Attribute("Decimals") ?? 0;
                }
                variable.IsCollection = (bool?)e.Attribute("IsCollection") ?? false;
                part.Add(variable);
            }
        }
    }
}
