// Stand-in for the host IDE SDK: handler run after a property value is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IAfterSetValueHandler : IResolver
    {
        void AfterSetValue(IPropertyBag properties, object oldValue, object newValue);
    }
}
