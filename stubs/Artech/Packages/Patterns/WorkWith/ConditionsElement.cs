// Stand-in for the host IDE's own Work With pattern: the conditions of a filter.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ConditionsElement : WorkWithElements<ConditionElement>
    {
        public ConditionsElement(PatternInstanceElement element, WorkWithInstance instance)
            : base(element, instance, "condition", (e, i) => new ConditionElement(e, i)) { }
    }
}
