/*
 * Code-behind for a XAML-defined presenter whose markup is compiled ahead of time.
 */
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DonationHistoryPresenter
    {
        public DonationHistoryPresenter()
        {
            // Builds the compiled XAML content; named elements exist only after this.
            InitializeComponent();
        }
    }
}
