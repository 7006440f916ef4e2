// Stand-in for the host IDE's own Work With pattern: a tab of a view (Tabular, Grid or UserDefined).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class TabElement : WorkWithInstanceElement
    {
        public TabElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Name => Str("Name");
        public string Code => Str("Code");
        public string Type => Str("Type");
        public string Description => Str("Description");
        public string Condition => Str("Condition");
        public string Page => Str("Page");
        public string Wcname => Str("Wcname");
        public TransactionElement Transaction => Child("transaction", (e, i) => new TransactionElement(e, i));
        public ModesElement Modes => Child("modes", (e, i) => new ModesElement(e, i));
        public AttributesElement Attributes => Child("attributes", (e, i) => new AttributesElement(e, i));
        public OrdersElement Orders => Child("orders", (e, i) => new OrdersElement(e, i));
        public FilterElement Filter => Child("filter", (e, i) => new FilterElement(e, i));
        public ActionsElement Actions => Child("actions", (e, i) => new ActionsElement(e, i));
        public ParametersElement Parameters => Child("parameters", (e, i) => new ParametersElement(e, i));
    }
}
