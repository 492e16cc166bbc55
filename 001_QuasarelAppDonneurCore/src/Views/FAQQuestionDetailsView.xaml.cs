/*
 * Code-behind for a compiled XAML page whose view model and root control types come from the
 * ViewBase generic arguments.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQQuestionDetailsView : ViewBase<FAQQuestionDetailsViewModel, RootViewControl>
    {
        public FAQQuestionDetailsView()
        {
            // Builds the controls declared in the matching XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
