// Stand-in for the host IDE SDK: a use of a variable in a part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public class VariableReference
    {
        public VariableReference(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
