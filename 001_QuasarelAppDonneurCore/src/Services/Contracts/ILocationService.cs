/*
 * Gets the last known location and checks or requests location permission. It also reports whether
 * location is enabled.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ILocationService
    {
        Task<Location> GetLastKnownLocationAsync();

        Task<bool> RequestLocationPermissionAsync();

        Task<bool> RequestLocationPermissionIfNecessaryAsync();

        Task<bool> IsLocationEnabled();

        Task<bool> IsLocationPermitted();
    }
}
