// Stand-in for the host IDE SDK: marks an object type whose property definitions the host must not cache.
using System;

namespace Artech.Architecture.Common.Objects
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class ObjectPropertyDefinitionNoCacheAttribute : Attribute
    {
    }
}
