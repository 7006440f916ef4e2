// Stand-in for the host IDE SDK: resolver of a property list of values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IValuesResolver
    {
        IEnumerable<ValuesItem> GetValues(IPropertyBag properties);
        object GetValueFromName(string name);
        string GetNameFromValue(object value);
        bool GetNonExclusiveValuesSupported();
    }
}
