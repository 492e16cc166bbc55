// Stands in for Akavache (not served here): the object extension methods on IBlobCache,
// values kept as Newtonsoft JSON so every read hands back a fresh copy.
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    public static class JsonSerializationMixin
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

        public static IObservable<T> GetObject<T>(this IBlobCache cache, string key)
        {
            return cache.Get(key).Select(json => JsonConvert.DeserializeObject<T>(json, Settings));
        }

        public static IObservable<Unit> InsertObject<T>(this IBlobCache cache, string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.Insert(key, JsonConvert.SerializeObject(value, Settings), absoluteExpiration);
        }

        /// <summary>Fetches and stores only when the key is missing or expired.</summary>
        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null)
        {
            return cache.GetObject<T>(key).Catch<T, KeyNotFoundException>(_ =>
                Observable.FromAsync(fetchFunc).SelectMany(value =>
                    cache.InsertObject(key, value, absoluteExpiration).Select(__ => value)));
        }
    }
}
