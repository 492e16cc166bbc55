using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Button drawn by the platform renderer with its text as written (no all caps).
    /// </summary>
    public class CustomButton : Button
    {
    }
}
