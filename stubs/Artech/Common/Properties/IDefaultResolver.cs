// Stand-in for the host IDE SDK: resolver of a property default value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IDefaultResolver : IResolver
    {
        bool GetDefaultValue(IPropertyBag properties, out object value);
    }
}
