// Stand-in for the host IDE's own Work With pattern: the selection (the work with grid) of a level.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class SelectionElement : WorkWithInstanceElement
    {
        public SelectionElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Caption => Str("Caption");
        public string Description => Str("Description");
        public bool IsMain => Bool("IsMain");
        public string Page => Str("Page");
        public ModesElement Modes => Child("modes", (e, i) => new ModesElement(e, i));
        public AttributesElement Attributes => Child("attributes", (e, i) => new AttributesElement(e, i));
        public OrdersElement Orders => Child("orders", (e, i) => new OrdersElement(e, i));
        public FilterElement Filter => Child("filter", (e, i) => new FilterElement(e, i));
        public ActionsElement Actions => Child("actions", (e, i) => new ActionsElement(e, i));
        public ParametersElement Parameters => Child("parameters", (e, i) => new ParametersElement(e, i));
    }
}
