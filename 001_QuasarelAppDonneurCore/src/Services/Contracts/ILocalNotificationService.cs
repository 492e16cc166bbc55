/*
 * Shows or cancels local notifications, one at a time or many. Cancel with a single id binds to
 * the int overload, not the params one.
 */
using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ILocalNotificationService
    {
        void Show(LocalNotification notification);

        void Show(LocalNotification[] notifications);

        void Cancel(int id);

        void Cancel(params int[] ids);

    }
}
