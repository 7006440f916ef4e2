// Stand-in for the host IDE SDK: validator of a property value that may ask the user.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IUIValidator
    {
        bool IsValid(IPropertyBag properties, object value);
    }
}
