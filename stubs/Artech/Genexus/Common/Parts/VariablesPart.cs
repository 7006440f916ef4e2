// Stand-in for the host IDE SDK: the variables part of an object.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;

namespace Artech.Genexus.Common.Parts
{
    [System.Runtime.InteropServices.Guid("a7e1c0de-0000-4000-9000-000000000001")]
    public class VariablesPart : KBObjectPart
    {
        public VariablesPart(KBObject obj) : base(obj) { }

        private readonly List<Variable> m_variables = new List<Variable>();
        private string m_content;

        /// <summary>The variables; those read from text are made when first asked for (their attributes and domains may come later in the KB file).</summary>
        public List<Variable> Variables
        {
            get
            {
                string content = m_content;
                m_content = null;
                if (!string.IsNullOrEmpty(content))
                    VariableTransformation.Deserialize<Variable>(content, this);
                return m_variables;
            }
        }

        /// <summary>The variables as text (see Serialize; none: no content), and read back from it, replacing them.</summary>
        public override string SerializedContent
        {
            get => m_content ?? (Variables.Count == 0 ? null : VariableTransformation.ToXml<Variable>(this));
            set { m_variables.Clear(); m_content = value; }
        }

        public void Add(Variable variable) => Variables.Add(variable);

        public void Remove(Variable variable) => Variables.Remove(variable);

        public void Clear() => Variables.Clear();

        /// <summary>Writes the variables as XML: a Variables element with a Variable element (name, what it is based on, its type) each.</summary>
        public void Serialize(System.IO.TextWriter writer)
        {
            var root = new System.Xml.Linq.XElement("Variables");
            foreach (Variable v in Variables)
            {
                var e = new System.Xml.Linq.XElement("Variable", new System.Xml.Linq.XAttribute("Name", v.Name ?? string.Empty));
                if (v.AttributeBasedOn != null)
                    e.Add(new System.Xml.Linq.XAttribute("Attribute", v.AttributeBasedOn.QualifiedNameString));
                else if (v.DomainBasedOn != null)
                    e.Add(new System.Xml.Linq.XAttribute("Domain", v.DomainBasedOn.QualifiedNameString));
                else
                    e.Add(new System.Xml.Linq.XAttribute("Type", v.Type.ToString()),
                        new System.Xml.Linq.XAttribute("Length", v.Length),
                        new System.Xml.Linq.XAttribute("Decimals", v.Decimals));
                if (v.IsCollection)
                    e.Add(new System.Xml.Linq.XAttribute("IsCollection", true));
                root.Add(e);
            }
            writer.Write(root.ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
        }

        public Variable GetVariable(string name) => Variables.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
