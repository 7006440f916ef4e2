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

        public string Name { get; set; }
        public bool IsVariable => Name != null && Name.StartsWith("&");
        public override string ToString() => Name;
    }
}
