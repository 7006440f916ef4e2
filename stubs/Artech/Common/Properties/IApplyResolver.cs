// Stand-in for the host IDE SDK: resolver telling whether a property applies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IApplyResolver : IResolver
    {
        bool Apply(IPropertyBag properties);
    }
}
