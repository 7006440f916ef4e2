// Stand-in for the host IDE SDK: the attribute values of a pattern instance element.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElementAttributes : PropertyManager
    {
        public PatternInstanceElementAttributes(PatternInstanceElement element)
        {
            Element = element;
            Owner = this;
        }

        public PatternInstanceElement Element { get; }
    }
}
