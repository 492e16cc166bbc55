/*
 * A Grid control whose content is built from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusyIndicator : Grid
    {
        public BusyIndicator()
        {
            // Builds the children declared in the XAML.
            InitializeComponent();
        }
    }
}
