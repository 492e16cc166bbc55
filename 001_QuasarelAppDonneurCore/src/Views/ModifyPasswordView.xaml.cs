/*
 * Password-change page that rebuilds its field container from the view model's form each time it
 * appears, and pops itself off the navigation stack when the view model raises ShowPreviousView.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ModifyPasswordView : ViewBase<ModifyPasswordViewModel, RootViewControl>
    {
        public ModifyPasswordView()
        {
            // Keeps the page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing first stops field views from piling up each time the page appears again.
            ContainerFields.Children.Clear();
            for (int i = 0; i < ViewModel.Form.Fields.Count; i++)
            {
                var itemView = ViewModel.Form.GetView(i, out _);
                ContainerFields.Children.Add(itemView);
            }
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            ViewModel.ShowPreviousView += ShowPreviousView;
        }

        private async void ShowPreviousView(object sender, System.EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
