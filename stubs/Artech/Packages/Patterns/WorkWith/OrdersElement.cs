// Stand-in for the host IDE's own Work With pattern: the orders of a grid.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class OrdersElement : WorkWithElements<OrderElement>
    {
        public OrdersElement(PatternInstanceElement element, WorkWithInstance instance)
            : base(element, instance, "order", (e, i) => new OrderElement(e, i)) { }
    }
}
