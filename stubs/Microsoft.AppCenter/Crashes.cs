// Stands in for Microsoft.AppCenter.Crashes (not served here): keeps the tracked errors in a list.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static List<(Exception Exception, IDictionary<string, string> Properties)> TrackedErrors { get; } =
            new List<(Exception Exception, IDictionary<string, string> Properties)>();

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsActive(typeof(Crashes)))
                return;
            // The error stays in this list, unlike App Center's Crashes, which sends it to the
            // service.
            lock (TrackedErrors)
                TrackedErrors.Add((exception, properties == null ? null : new Dictionary<string, string>(properties)));
        }
    }
}
