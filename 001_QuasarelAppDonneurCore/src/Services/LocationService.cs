/*
 * Wraps Xamarin.Essentials geolocation and LocationWhenInUse permission calls behind
 * ILocationService. The permission methods read or request that single permission and reduce its
 * status to a boolean. GetLastKnownLocationAsync runs through GetLocationCoreAsync, which turns
 * any exception into a null location.
 */
using Quasarel.AppDonneur.Core.Services.Contracts;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Services
{
    public class LocationService : ILocationService
    {
        public Task<Location> GetLastKnownLocationAsync()
            => GetLocationCoreAsync(Geolocation.GetLastKnownLocationAsync);

        public async Task<Boolean> IsLocationEnabled()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            // True for every status except Disabled, including Denied and Unknown, so this answers
            // a different question than IsLocationPermitted.
            return status != PermissionStatus.Disabled;
        }

        public async Task<Boolean> IsLocationPermitted()
        {
            PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            return status == PermissionStatus.Granted;
        }

        public async Task<Boolean> RequestLocationPermissionAsync()
        {
            PermissionStatus status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

            return status == PermissionStatus.Granted;
        }

        public async Task<Boolean> RequestLocationPermissionIfNecessaryAsync()
        {
            // Checking first means the system prompt is shown only when the permission is not
            // already granted.
            Boolean permission = await this.IsLocationPermitted();
            if (!permission)
            {
                permission = await this.RequestLocationPermissionAsync();
            }

            return permission;
        }

        /// <summary>
        /// Every catch returns null, so callers cannot tell an unsupported feature, a disabled
        /// service, a refused permission or any other failure apart. A null returned by getAction
        /// itself also passes through unchanged.
        /// </summary>
        private async Task<Location> GetLocationCoreAsync(Func<Task<Location>> getAction)
        {
            try
            {
                Location location = await getAction();

                return location;

            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
                return null;
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
                return null;
            }
            catch (PermissionException)
            {
                // Handle permission exception
                return null;
            }
            catch (Exception)
            {
                // Unable to get location
                return null;
            }
        }
    }
}
