/*
 * Wraps Akavache's static BlobCache stores behind ICacheService, and GetCache maps each CacheMode
 * to one of four shared caches. The constructor names the application and initializes BlobCache
 * before the caches are used. Reads come in two forms: a forgiving one that returns default on
 * error and a plain one that lets errors reach the caller. Writes take an optional lifetime, which
 * is turned into an absolute expiry. Shutdown flushes every store, and all instances share the
 * same static caches.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Akavache;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services
{
    public class AkavacheCacheService : ICacheService
    {
        public AkavacheCacheService()
        {
            // Set before EnsureInitialized so that the stores are created under this application
            // name.
            BlobCache.ApplicationName = "Quasarel.AppDonneur";
            BlobCache.EnsureInitialized();
        }


        /// <summary>
        /// Permet de récupérer un objet en cache, en cas d'erreur la valeur par défaut est retournée,
        /// mais cela peut être désactivé en activant l'option rethrowError
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public async Task<T> GetSafeAsync<T>(string key, CacheMode mode = CacheMode.User, bool rethrowError = false)
        {
            // Any exception lands in the catch, including one from GetCache for an unknown mode;
            // with rethrowError false the caller gets default(T), for example null for a class or
            // 0 for int.
            try
            {
                var cache = GetCache(mode);

                var result = await cache.GetObject<T>(key);
                return result;
            }
            catch (Exception ex)
            {
                var msg = string.Format("Cache service : error while getting key '{0}' the exeption is :\n{1}", key, ex);
                if (rethrowError)
                    throw;

                return default(T);
            }
        }

        public async Task AddOrUpdateAsync<T>(string key, T value, CacheMode cacheMode, TimeSpan? cacheDuration = null)
        {
            // A lifetime becomes an absolute point in time: a 10-minute duration requested at
            // 12:00 gives an expiry of 12:10, and null leaves the entry without an expiry.
            DateTimeOffset? absoluteExpiration = null;
            if (cacheDuration != null)
            {
                absoluteExpiration = DateTimeOffset.Now.Add(cacheDuration.Value);
            }

            await GetCache(cacheMode).InsertObject(key, value, absoluteExpiration);
        }

        public async Task<T> GetOrFetchAsync<T>(string key, Func<Task<T>> fetch, CacheMode cacheMode, TimeSpan? cacheDuration = null)
        {
            DateTimeOffset? absoluteExpiration = null;
            if (cacheDuration != null)
            {
                absoluteExpiration = DateTimeOffset.Now.Add(cacheDuration.Value);
            }
            // GetOrFetchObject returns the cached value, or runs fetch and stores its result with
            // the same expiry; FirstOrDefaultAsync takes the first value produced, or default if
            // none is produced.
            return await GetCache(cacheMode).GetOrFetchObject(key, fetch, absoluteExpiration).FirstOrDefaultAsync();
        }

        public async Task<T> GetAsync<T>(string key, CacheMode cacheMode)
        {
            // Unlike GetSafeAsync, this method does not catch errors from the lookup, so they
            // reach the caller.
            return await GetCache(cacheMode).GetObject<T>(key).FirstOrDefaultAsync();
        }

        public async Task Shutdown()
        {
            // Flushes the four stores one after another; these are the same four that GetCache can
            // return.
            await BlobCache.InMemory.Flush();
            await BlobCache.LocalMachine.Flush();
            await BlobCache.Secure.Flush();
            await BlobCache.UserAccount.Flush();
        }

        private static IBlobCache GetCache(CacheMode mode)
        {
            switch (mode)
            {
                case CacheMode.Device:
                    return BlobCache.LocalMachine;
                case CacheMode.InMemory:
                    return BlobCache.InMemory;
                case CacheMode.Secure:
                    return BlobCache.Secure;
                case CacheMode.User:
                    return BlobCache.UserAccount;
                default:
                    // A value outside the four named modes, such as an integer cast to CacheMode,
                    // is rejected here.
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }

        public async Task<bool> Remove(string key, CacheMode cacheMode)
        {
            // Invalidation failures are reported as false rather than thrown.
            try
            {
                await GetCache(cacheMode).Invalidate(key);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
