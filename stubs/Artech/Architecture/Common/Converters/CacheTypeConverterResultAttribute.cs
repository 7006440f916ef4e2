// Stand-in for the host IDE SDK: marks a type converter whose results may be cached by the property grid.
using System;

namespace Artech.Architecture.Common.Converters
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CacheTypeConverterResultAttribute : Attribute
    {
    }
}
