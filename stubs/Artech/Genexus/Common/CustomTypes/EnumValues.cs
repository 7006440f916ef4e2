// Stand-in for the host IDE SDK: the enumerated values of a domain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Genexus.Common.CustomTypes
{
    public class EnumValues
    {
        public List<EnumValue> Values { get; } = new List<EnumValue>();
    }
}
