// Stand-in for the host IDE SDK: an object of a pattern instance (possibly tied to an element).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Common.Properties;

namespace Artech.Packages.Patterns.Objects
{
    public class InstanceObject
    {
        public InstanceObject(string name, PatternInstanceElement element)
        {
            Name = name;
            Element = element;
        }

        public string Name { get; }
        public PatternInstanceElement Element { get; }
    }
}
