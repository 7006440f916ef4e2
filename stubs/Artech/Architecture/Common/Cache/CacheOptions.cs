// Stand-in for the host IDE SDK: options of a scoped object cache.
namespace Artech.Architecture.Common.Cache
{
    public class CacheOptions
    {
        public int MaxSize { get; private set; }

        public static CacheOptions LimitSize(int size) => new CacheOptions { MaxSize = size };
    }
}
