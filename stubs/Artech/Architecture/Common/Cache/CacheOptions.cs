// Stand-in for the host IDE SDK: options of a scoped object cache.
namespace Artech.Architecture.Common.Cache
{
    public class CacheOptions
    {
        public int MaxSize { get; private set; }

        public static CacheOptions LimitSize(int size) => new CacheOptions { MaxSize = size };
        /// <summary>The object left out of the cache.</summary>
        public Artech.Architecture.Common.Objects.KBObject Excluded { get; private set; }
        public static CacheOptions Exclude(Artech.Architecture.Common.Objects.KBObject obj) => new CacheOptions { Excluded = obj };
    }
}
