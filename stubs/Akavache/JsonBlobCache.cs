// Stands in for Akavache (not served here): IBlobCache and the store behind it, entries with an
// optional absolute expiration, written through to a JSON file when the store has one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// This interface passes entries as JSON strings and has only these four members, while
    /// Akavache's IBlobCache passes byte arrays and has more, such as GetAllKeys and InvalidateAll.
    /// </summary>
    public interface IBlobCache
    {
        /// <summary>Emits the entry's JSON, or errors with KeyNotFoundException when missing or expired.</summary>
        IObservable<string> Get(string key);
        IObservable<Unit> Insert(string key, string json, DateTimeOffset? absoluteExpiration = null);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> Flush();
    }

    internal class JsonBlobCache : IBlobCache
    {
        private class Entry
        {
            public string Json { get; set; }
            public DateTimeOffset? Expires { get; set; }
        }

        private readonly string _file;
        private readonly Dictionary<string, Entry> _entries;

        public JsonBlobCache(string file)
        {
            _file = file;
            _entries = file != null && File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? new Dictionary<string, Entry>()
                : new Dictionary<string, Entry>();
        }

        public IObservable<string> Get(string key)
        {
            lock (_entries)
            {
                if (_entries.TryGetValue(key, out var entry))
                {
                    if (entry.Expires == null || entry.Expires > DateTimeOffset.Now)
                        return Observable.Return(entry.Json);
                    _entries.Remove(key);
                    Save();
                }
            }
            return Observable.Throw<string>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."));
        }

        public IObservable<Unit> Insert(string key, string json, DateTimeOffset? absoluteExpiration = null)
        {
            lock (_entries)
            {
                _entries[key] = new Entry { Json = json, Expires = absoluteExpiration };
                Save();
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> Invalidate(string key)
        {
            lock (_entries)
            {
                if (_entries.Remove(key))
                    Save();
            }
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> Flush()
        {
            lock (_entries)
            {
                var now = DateTimeOffset.Now;
                // Unlike Akavache, where Flush only completes pending writes and Vacuum removes
                // expired keys, this Flush also drops every expired entry before saving.
                foreach (var key in _entries.Where(e => e.Value.Expires <= now).Select(e => e.Key).ToList())
                    _entries.Remove(key);
                Save();
            }
            return Observable.Return(Unit.Default);
        }

        private void Save()
        {
            if (_file == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(_entries));
            if (File.Exists(_file))
                File.Replace(temp, _file, null);
            else
                File.Move(temp, _file);
        }
    }
}
