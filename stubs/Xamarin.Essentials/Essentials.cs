// Stands in for Xamarin.Essentials 1.8.1 on this machine: only the members the Core calls, with the served signatures
// and declaring types; device features go to the device stand-in through EssentialsHost.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>What this machine answers in place of a phone; the device stand-in sets the hooks.</summary>
    public static class EssentialsHost
    {
        /// <summary>Opens an address (Launcher); the device stand-in shows or follows it.</summary>
        public static Action<Uri> Open = uri => Console.WriteLine("[ouvre] " + uri);
        /// <summary>Shows the share sheet (Share).</summary>
        public static Action<ShareTextRequest> Shared = r => Console.WriteLine("[partage] " + r.Title + " " + r.Text + " " + r.Uri);
        public static NetworkAccess NetworkAccess = NetworkAccess.Internet;
        /// <summary>The phone's position and location setting for the run: QUASAREL_POSITION holds "latitude,longitude"
        /// (Paris when unset), or "refused" when the user refuses location.</summary>
        static string PositionSetting => Environment.GetEnvironmentVariable("QUASAREL_POSITION");

        public static Location Position
        {
            get
            {
                string[] parts = (PositionSetting ?? "48.8566,2.3522").Split(',');
                return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The location permission; a request answers it too (Denied: the user refuses).</summary>
        public static PermissionStatus LocationPermission => PositionSetting == "refused" ? PermissionStatus.Denied : PermissionStatus.Granted;
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Connectivity
    {
        /// <summary>
        /// The library reads the platform's network state; this stub returns the EssentialsHost
        /// field, which is Internet unless the host changes it.
        /// </summary>
        public static NetworkAccess NetworkAccess => EssentialsHost.NetworkAccess;
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            // The library hands the address to the operating system; here only the
            // EssentialsHost.Open hook sees it, and the returned task is already finished.
            EssentialsHost.Open(uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request) => OpenAsync(new Uri(Path.GetFullPath(request.File.FullPath)));
    }

    public static class Share
    {
        public static Task RequestAsync(string text) => RequestAsync(new ShareTextRequest(text));

        public static Task RequestAsync(ShareTextRequest request)
        {
            // The hook stands in for the platform's share sheet, which the library would show.
            EssentialsHost.Shared(request);
            return Task.CompletedTask;
        }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            if (EssentialsHost.LocationPermission != PermissionStatus.Granted)
                throw new PermissionException("LocationWhenInUse permission was not granted: " + EssentialsHost.LocationPermission);
            // Here the result is never null, whereas the library gives null when the device has no
            // cached location.
            return Task.FromResult(EssentialsHost.Position);
        }
    }

    public class Location
    {
        public Location() { }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.UtcNow;
        }

        public DateTimeOffset Timestamp { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().CheckStatusAsync();

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
            => new TPermission().RequestAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            /// <summary>
            /// The library prompts the user; this stub shows no prompt and just repeats the current
            /// status.
            /// </summary>
            public virtual Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }

        public class LocationWhenInUse : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(EssentialsHost.LocationPermission);
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
        public FeatureNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException() { }
        public FeatureNotEnabledException(string message) : base(message) { }
        public FeatureNotEnabledException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath) => FullPath = fullPath;

        public string FullPath { get; }
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath) : base(fullPath) { }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public ShareTextRequest() { }
        public ShareTextRequest(string text) => Text = text;

        public string Text { get; set; }
        public string Uri { get; set; }
    }
}
