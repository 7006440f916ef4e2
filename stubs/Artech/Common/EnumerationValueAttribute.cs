// Stand-in for the host IDE SDK: the stored value of an enum member.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common
{
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumerationValueAttribute : Attribute
    {
        public EnumerationValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
