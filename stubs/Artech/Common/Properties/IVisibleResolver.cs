// Stand-in for the host IDE SDK: resolver of property visibility.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IVisibleResolver : IResolver
    {
        bool IsVisible(IPropertyBag properties);
    }
}
