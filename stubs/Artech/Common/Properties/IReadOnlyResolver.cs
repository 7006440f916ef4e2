// Stand-in for the host IDE SDK: resolver of property read-only state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IReadOnlyResolver : IResolver
    {
        bool IsReadOnly(IPropertyBag properties);
    }
}
