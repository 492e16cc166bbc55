// Stands in for Microsoft.AppCenter (not served here): starts modules and keeps the enabled state
// in the process, with no network. Analytics and Crashes track only once started and while enabled.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static volatile bool _enabled = true;

        /// <summary>The modules started so far, each once.</summary>
        public static List<Type> StartedServices { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (StartedServices)
            {
                foreach (var service in services)
                    if (!StartedServices.Contains(service))
                        StartedServices.Add(service);
            }
        }

        public static Task SetEnabledAsync(bool enabled)
        {
            _enabled = enabled;
            return Task.CompletedTask;
        }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(_enabled);

        internal static bool IsActive(Type service)
        {
            lock (StartedServices)
                return _enabled && StartedServices.Contains(service);
        }
    }
}
