// Stand-in for the host IDE's own Work With pattern: an attribute of a grid.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class AttributeElement : WorkWithInstanceElement
    {
        public AttributeElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public Artech.Genexus.Common.Objects.Attribute Attribute => Ref<Artech.Genexus.Common.Objects.Attribute>("Attribute");
        public string Description => Str("Description");
        public bool Autolink => Bool("Autolink");
        public bool Visible => Bool("Visible");
        public string ThemeClass => Str("ThemeClass");
        public string Format => Str("Format");
    }
}
