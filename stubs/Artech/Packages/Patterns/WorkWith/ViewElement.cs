// Stand-in for the host IDE's own Work With pattern: the view of a level (its fixed data and tabs).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class ViewElement : WorkWithInstanceElement
    {
        public ViewElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Caption => Str("Caption");
        public string Description => Str("Description");
        public bool BackToSelection => Bool("BackToSelection");
        public FixedDataElement FixedData => Child("fixedData", (e, i) => new FixedDataElement(e, i));
        public IEnumerable<TabElement> Tabs => Child("tabs", (e, i) => e)?.Children.Where(c => c.Name == "tab").Select(c => new TabElement(c, Instance)).ToList() ?? new List<TabElement>();
    }
}
