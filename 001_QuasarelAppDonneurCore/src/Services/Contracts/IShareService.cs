/*
 * Shares a Place or a plain string asynchronously.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IShareService
    {
        Task SharePlace(Place place);

        Task ShareString(string stringToShare);
    }
}
