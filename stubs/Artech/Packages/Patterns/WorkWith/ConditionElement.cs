// Stand-in for the host IDE's own Work With pattern: a condition of a filter.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ConditionElement : WorkWithInstanceElement
    {
        public ConditionElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Value => Str("Value");
    }
}
