/*
 * Code-behind for a XAML view typed to TakePictureRulesViewModel and RootViewControl, with no
 * logic of its own beyond loading its markup.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    /// <summary>
    /// Vue du composant TakePictureRules
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TakePictureRulesView : ViewBase<TakePictureRulesViewModel, RootViewControl>
    {
        public TakePictureRulesView()
        {
            // Builds the element tree from the compiled XAML; named elements from the markup are
            // unset until this call runs.
            InitializeComponent();
        }
    }
}
