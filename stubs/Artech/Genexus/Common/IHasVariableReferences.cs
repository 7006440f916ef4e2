// Stand-in for the host IDE SDK: a part whose source uses variables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common
{
    public interface IHasVariableReferences
    {
        IEnumerable<VariableReference> GetReferencedVariables();
    }
}
