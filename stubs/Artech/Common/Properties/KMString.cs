// Stand-in for the host IDE SDK: a text value as written in export files.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public class KMString : IStringInitialize
    {
        public KMString() { }

        public KMString(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
        public string Data { get => Value; set => Value = value; }
        public override string ToString() => Value;
    }
}
