// Stands in for Akavache (not served here): BlobCache with its four process-wide stores.
// LocalMachine, UserAccount and Secure are kept in JSON files under
// $QUASAREL_DATA (or LocalApplicationData)/ApplicationName; InMemory lives only in the process.
using System;
using System.IO;

namespace Akavache
{
    public static class BlobCache
    {
        private static readonly object Sync = new object();
        private static IBlobCache _localMachine, _userAccount, _secure, _inMemory;
        private static string _root;

        public static string ApplicationName { get; set; } = "Akavache";

        public static IBlobCache LocalMachine => Store(ref _localMachine, "LocalMachine");
        public static IBlobCache UserAccount => Store(ref _userAccount, "UserAccount");
        public static IBlobCache Secure => Store(ref _secure, "Secure");
        public static IBlobCache InMemory => Store(ref _inMemory, null);

        /// <summary>Opens the four stores; call it after ApplicationName is set.</summary>
        public static void EnsureInitialized()
        {
            _ = LocalMachine; _ = UserAccount; _ = Secure; _ = InMemory;
        }

        private static IBlobCache Store(ref IBlobCache store, string name)
        {
            lock (Sync)
            {
                var root = Environment.GetEnvironmentVariable("QUASAREL_DATA");
                if (string.IsNullOrEmpty(root))
                    root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                // Another data folder is another device: its stores start afresh.
                if (root != _root)
                {
                    _root = root;
                    _localMachine = _userAccount = _secure = _inMemory = null;
                }
                if (store == null)
                {
                    string file = null;
                    if (name != null)
                    {
                        file = Path.Combine(root, ApplicationName, "BlobCache", name + ".json");
                    }
                    store = new JsonBlobCache(file);
                }
                return store;
            }
        }
    }
}
