/*
 * Initializes push notifications, refreshes and gets the registration token, and reads the last
 * notification content.
 */
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IFirebaseNotificationService
    {
        void Init();

        void OnRegistrationTokenRefresh();

        Task<string> GetRegistrationToken();
        string GetLastNotificationContent();
    }
}
