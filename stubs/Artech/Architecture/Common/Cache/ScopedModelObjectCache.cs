// Stand-in for the host IDE SDK: a scope during which objects read from the model are cached.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Cache
{
    public sealed class ScopedModelObjectCache : IDisposable
    {
        public void Dispose() { }
    }
}
