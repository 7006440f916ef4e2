// Stand-in for the host IDE's own Work With pattern: the attributes and variables of a grid or of fixed data.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class AttributesElement : WorkWithInstanceElement
    {
        public AttributesElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public IEnumerable<IWorkWithInstanceElement> Items => Element.Children
            .Where(c => c.Name == "attribute" || c.Name == "variable")
            .Select(c => c.Name == "attribute" ? (IWorkWithInstanceElement)new AttributeElement(c, Instance) : new VariableElement(c, Instance)).ToList();
    }
}
