/*
 * Rotates image bytes by a double angle, returning new bytes.
 */
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IImageRotateService
    {
        Task<byte[]> RotateImage(byte[] bytes, double rotation);
    }
}
