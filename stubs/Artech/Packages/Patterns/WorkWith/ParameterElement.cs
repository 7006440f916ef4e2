// Stand-in for the host IDE's own Work With pattern: a parameter.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ParameterElement : WorkWithInstanceElement
    {
        public ParameterElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Name => Str("Name");
        public KBObject Domain => Ref<KBObject>("Domain");
    }
}
