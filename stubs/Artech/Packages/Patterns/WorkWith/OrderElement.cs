// Stand-in for the host IDE's own Work With pattern: an order of a grid (its attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class OrderElement : WorkWithInstanceElement
    {
        public OrderElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public IEnumerable<OrderAttributeElement> Attributes => All("attribute", (e, i) => new OrderAttributeElement(e, i));
    }
}
