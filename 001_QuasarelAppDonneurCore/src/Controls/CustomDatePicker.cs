using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Date picker without the native underline, drawn by the platform renderer.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}
