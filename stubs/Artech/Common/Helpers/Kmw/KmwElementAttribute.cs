// Stand-in for the host IDE SDK: says how a property is written in export files (its element, kind and serializer).
using System;

namespace Artech.Common.Helpers.Kmw
{
    [AttributeUsage(AttributeTargets.Property)]
    public class KmwElementAttribute : Attribute
    {
        public string Name { get; set; }
        public KmwElementType Type { get; set; }
        public Type CustomSerializerType { get; set; }
    }
}
