// Stand-in for the host IDE's own Work With pattern: the filter of a grid (its attributes and conditions).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class FilterElement : WorkWithInstanceElement
    {
        public FilterElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public IEnumerable<FilterAttributeElement> Attributes => All("filterAttribute", (e, i) => new FilterAttributeElement(e, i));
        public ConditionsElement Conditions => Child("conditions", (e, i) => new ConditionsElement(e, i));
    }
}
