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

        public List<Variable> Variables { get; } = new List<Variable>();

        public void Add(Variable variable) => Variables.Add(variable);

        public void Remove(Variable variable) => Variables.Remove(variable);

        public void Clear() => Variables.Clear();

        public Variable GetVariable(string name) => Variables.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
