/*
 * Stores and reads values by key in a CacheMode store. The store defaults to User, except in
 * GetAsync and Remove, where the mode must be given.
 */
using Quasarel.AppDonneur.Core.Services.Core;
using System;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ICacheService
    {
        /// <summary>
        /// rethrowError defaults to false; this is the only read with that switch.
        /// </summary>
        Task<T> GetSafeAsync<T>(string key, CacheMode mode = CacheMode.User, bool rethrowError = false);

        Task AddOrUpdateAsync<T>(string key, T value, CacheMode cacheMode = CacheMode.User, TimeSpan? cacheDuration = null);

        Task<T> GetOrFetchAsync<T>(string key, Func<Task<T>> fetch, CacheMode cacheMode = CacheMode.User, TimeSpan? cacheDuration = null);

        Task<T> GetAsync<T>(string key, CacheMode cacheMode);

        Task<bool> Remove(string key, CacheMode cacheMode);

        Task Shutdown();
    }
}
