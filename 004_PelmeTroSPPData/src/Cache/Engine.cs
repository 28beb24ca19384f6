/*
 * Wraps the Enterprise Library default cache manager in static helpers keyed by string, fetching
 * the manager again on every call so this class holds no state. User.FromCache pairs Contains with
 * Get to reuse an entry, and ReloadCache uses Reload to replace it.
 */
using System;
using System.Web;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Caching;

namespace PelmeTro.SPP.Data.Cache
{
    public static class Engine
    {
        public static void Add(string sKey, object objCache)
        {
            CacheManager cacheMgr = CacheFactory.GetCacheManager();
            // Any existing entry under the key is removed first, so the new object replaces it.
            if (cacheMgr.Contains(sKey))
                cacheMgr.Remove(sKey);

            cacheMgr.Add(sKey, objCache);
        }

        public static T Get<T>(string sKey)
        {
            CacheManager cacheMgr = CacheFactory.GetCacheManager();
            if (cacheMgr.Contains(sKey))
                return (T)cacheMgr.GetData(sKey);

            // A missing key yields default(T), which is null for reference types such as User.
            return default(T);
        }

        public static bool Contains(string sKey)
        {
            CacheManager cacheMgr = CacheFactory.GetCacheManager();
            return cacheMgr.Contains(sKey);
        }

        public static void Remove(string sKey)
        {
            CacheManager cacheMgr = CacheFactory.GetCacheManager();
            if (cacheMgr.Contains(sKey))
                cacheMgr.Remove(sKey);
        }

        public static void Reload(string sKey, object objCache)
        {
            Remove(sKey);
            Add(sKey, objCache);
        }
    }
}
