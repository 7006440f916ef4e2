// Stand-in for the host IDE SDK: a text value as stored in a property.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class StringStorage : IStringInitialize
    {
        public StringStorage() { }

        public StringStorage(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
        public string Data { get => Value; set => Value = value; }
        public override string ToString() => Value;
    }
}
