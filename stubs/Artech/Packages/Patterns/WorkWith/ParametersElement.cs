// Stand-in for the host IDE's own Work With pattern: the parameters of a grid, tab or link.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ParametersElement : WorkWithElements<ParameterElement>
    {
        public ParametersElement(PatternInstanceElement element, WorkWithInstance instance)
            : base(element, instance, "parameter", (e, i) => new ParameterElement(e, i)) { }
    }
}
