// Stand-in for the host IDE SDK: resolver of a property list of values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IValuesResolver : IResolver
    {
        System.Collections.ICollection GetValues(IPropertyBag properties);
        object GetValueFromName(string name);
    }
}
