// Stand-in for the host IDE SDK: one value of an enumerated domain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class EnumValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
