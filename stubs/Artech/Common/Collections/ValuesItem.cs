// Stand-in for the host IDE SDK: a value offered for a property, with its description.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Collections
{
    public class ValuesItem
    {
        public ValuesItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; }
        public string Description { get; }
        public override string ToString() => Description;
    }
}
