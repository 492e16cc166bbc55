/*
 * Lets the user pick a photo, returning its bytes asynchronously.
 */
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IMediaPickerService
    {
        Task<byte[]> PickPhotoAsync();
    }
}
