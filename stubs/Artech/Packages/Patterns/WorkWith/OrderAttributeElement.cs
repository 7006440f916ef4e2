// Stand-in for the host IDE's own Work With pattern: an attribute of an order.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class OrderAttributeElement : WorkWithInstanceElement
    {
        public OrderAttributeElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public Artech.Genexus.Common.Objects.Attribute Attribute => Ref<Artech.Genexus.Common.Objects.Attribute>("Attribute");
        public string Description => Str("Description");
        public bool Ascending => Bool("Ascending");
    }
}
