// Stand-in for the host IDE's own Work With pattern: a level (its selection and its view).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class LevelElement : WorkWithInstanceElement
    {
        public LevelElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public SelectionElement Selection => Child("selection", (e, i) => new SelectionElement(e, i));
        public ViewElement View => Child("view", (e, i) => new ViewElement(e, i));
    }
}
