// Stand-in for the host IDE SDK: an element of a pattern instance.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    public class PatternInstanceElement
    {
        public PatternInstanceElement(string name)
        {
            Name = name;
            Attributes = new PatternInstanceElementAttributes(this);
        }

        public string Name { get; }
        public PatternInstanceElementAttributes Attributes { get; }
    }
}
