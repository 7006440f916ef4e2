// Stand-in for the host IDE's own Work With pattern: a filter attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class FilterAttributeElement : WorkWithInstanceElement
    {
        public FilterAttributeElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Name => Str("Name");
        public string Description => Str("Description");
        public KBObject Domain => Ref<KBObject>("Domain");
        public string Default => Str("Default");
        public bool AllValue => Bool("AllValue");
        public WebPanel Prompt => Ref<WebPanel>("Prompt");
    }
}
