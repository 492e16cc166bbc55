/*
 * Keeps values in an in-memory dictionary for the life of the instance and ignores the cache mode
 * and duration arguments. Reads cast the stored object back to the requested type, so a missing
 * key or a type mismatch surfaces as an exception from the lookup or the cast.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockCacheService : ICacheService
    {
        private readonly Dictionary<string, Object> _cache;

        public MockCacheService()
        {
            _cache = new Dictionary<string, object>();
        }

        public async Task AddOrUpdateAsync<T>(string key, T value, CacheMode cacheMode, TimeSpan? cacheDuration = null)
        {
            // A new key is added and an existing one is overwritten, so repeated writes to one key
            // keep only the last value.
            if (_cache.ContainsKey(key))
                _cache[key] = value;
            else
                _cache.Add(key, value);
            await Task.FromResult(0);
        }

        public async Task<T> GetOrFetchAsync<T>(string key, Func<Task<T>> fetch, CacheMode cacheMode, TimeSpan? cacheDuration = null)
        {
            await Task.FromResult(0);
            // The fetch delegate is never called, so the value must already have been stored by
            // AddOrUpdateAsync.
            return (T)_cache[key];
        }

        public async Task<T> GetAsync<T>(string key,CacheMode cacheMode)
        {
            await Task.FromResult(0);
            return (T)_cache[key];
        }
        
        public Task<bool> Remove(string key, CacheMode cacheMode)
        {
            throw new NotImplementedException();
        }

        public async Task Shutdown()
        {
            await Task.FromResult(0);
        }

        public Task<T> GetSafeAsync<T>(string key, CacheMode mode = CacheMode.User, bool rethrowError = false)
        {
            throw new NotImplementedException();
        }
    }
}
