// Stands in for Microsoft.AppCenter.Analytics (not served here): keeps the tracked events in a list.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } =
            new List<(string Name, IDictionary<string, string> Properties)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsActive(typeof(Analytics)))
                return;
            lock (TrackedEvents)
                TrackedEvents.Add((name, properties == null ? null : new Dictionary<string, string>(properties)));
        }
    }
}
