// Stand-in for the host IDE SDK: resolver of property validity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IValidResolver : IResolver
    {
        bool IsValid(IPropertyBag propertyBag, object value);
    }
}
