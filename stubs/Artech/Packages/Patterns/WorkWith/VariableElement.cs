// Stand-in for the host IDE's own Work With pattern: a variable of a grid.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class VariableElement : WorkWithInstanceElement
    {
        public VariableElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Name => Str("Name");
        public string Description => Str("Description");
        public KBObject Domain => Ref<KBObject>("Domain");
        public bool Visible => Bool("Visible");
        public string ThemeClass => Str("ThemeClass");
        public string Format => Str("Format");
        public LinkElement Link => Child("link", (e, i) => new LinkElement(e, i));
        public string VariableLoadCode() => Str("LoadCode");
    }
}
