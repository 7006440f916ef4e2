// Stand-in for the host IDE SDK: base of the property resolvers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Common.Properties
{
    public interface IResolver
    {
        string[] GetDependencies();
    }
}
