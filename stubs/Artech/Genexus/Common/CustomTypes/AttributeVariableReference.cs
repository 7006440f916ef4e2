// Stand-in for the host IDE SDK: a reference to an attribute or a variable by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class AttributeVariableReference
    {
        public AttributeVariableReference() { }

        public AttributeVariableReference(string name)
        {
            Name = name;
        }

        public AttributeVariableReference(Artech.Genexus.Common.Objects.Attribute attribute) : this(attribute?.Name)
        {
            TypedObject = attribute;
        }

        public string Name { get; set; }
        /// <summary>The attribute referenced (set when built from one).</summary>
        public ITypedObject TypedObject { get; set; }
        /// <summary>The id of the attribute referenced (0 when not built from one).</summary>
        public int Identifier => (TypedObject as Artech.Architecture.Common.Objects.KBObject)?.Id ?? 0;
        public bool IsAttribute => Name != null && !IsVariable;
        public bool IsVariable => Name != null && Name.StartsWith("&");
        public override string ToString() => Name;

        /// <summary>A reference to a variable (its name with the ampersand).</summary>
        public AttributeVariableReference(Artech.Genexus.Common.Variable variable) : this("&" + variable?.Name)
        {
            TypedObject = variable;
        }
    }
}
