// Stand-in for the host IDE's own Work With pattern: the fixed data of a view.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class FixedDataElement : WorkWithInstanceElement
    {
        public FixedDataElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public AttributesElement Attributes => Child("attributes", (e, i) => new AttributesElement(e, i));
    }
}
