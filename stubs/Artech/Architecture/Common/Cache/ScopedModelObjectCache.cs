// Stand-in for the host IDE SDK: a scope during which objects read from the model are cached.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Artech.Architecture.Common.Cache
{
    public sealed class ScopedModelObjectCache : IDisposable
    {
        public ScopedModelObjectCache() { }

        public ScopedModelObjectCache(CacheOptions options)
        {
            Options = options;
        }

        public CacheOptions Options { get; }

        public void Dispose() { }
    }
}
