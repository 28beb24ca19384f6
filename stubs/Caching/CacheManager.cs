// Stand-in for Enterprise Library caching (Microsoft.Practices.EnterpriseLibrary.Caching), which no
// registry serves: one process-wide cache manager that hands its work on to System.Runtime.Caching.
using System.Runtime.Caching;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public static class CacheFactory
    {
        private static readonly CacheManager _default = new CacheManager(MemoryCache.Default);

        /// <summary>
        /// Returns one shared manager over MemoryCache.Default and reads no configuration, unlike
        /// Enterprise Library, which builds the default manager that its configuration names.
        /// </summary>
        public static CacheManager GetCacheManager()
        {
            return _default;
        }
    }

    public class CacheManager
    {
        private readonly ObjectCache _cache;

        internal CacheManager(ObjectCache cache)
        {
            _cache = cache;
        }

        public bool Contains(string key)
        {
            return _cache.Contains(key);
        }

        public void Add(string key, object value)
        {
            _cache.Set(key, value, ObjectCache.InfiniteAbsoluteExpiration);
        }

        public void Remove(string key)
        {
            _cache.Remove(key);
        }

        public object GetData(string key)
        {
            return _cache.Get(key);
        }
    }
}
