// Stand-in for the host IDE SDK: one property of a bag: its name, value and whether it holds its default.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class Property
    {
        public Property(string name, object value, bool isDefault)
        {
            Name = name;
            Value = value;
            IsDefault = isDefault;
        }

        public string Name { get; }
        public object Value { get; }
        public bool IsDefault { get; }
    }
}
