/*
 * Passes captured photo bytes to the validation page.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class TakePictureValidateViewModelParameter
    {
        public byte[] PhotoBytes { get; set; }
    }
}
