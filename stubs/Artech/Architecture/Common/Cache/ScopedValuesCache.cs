// Stand-in for the host IDE SDK: a scope during which computed values are cached.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Cache
{
    public sealed class ScopedValuesCache : IDisposable
    {
        public void Dispose() { }
    }
}
