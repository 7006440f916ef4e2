// Stand-in for the host IDE's own Work With pattern: the link of a variable.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public class LinkElement : WorkWithInstanceElement
    {
        public LinkElement(PatternInstanceElement element, WorkWithInstance instance) : base(element, instance) { }

        public string Webpanel => Str("Webpanel");
        public ParametersElement Parameters => Child("parameters", (e, i) => new ParametersElement(e, i));
    }
}
