/*
 * Authentication page that binds its forgotten-id, forgotten-password and request-access layouts
 * to the page itself, so their commands come from properties here rather than from the view model.
 * Each command is built on first use, resolves services from App.Container, and navigates inside
 * the parent. The two "forgotten" actions first log an analytics event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels;
using Autofac;
using Quasarel.AppDonneur.Core.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthentificationView : ViewBase<AuthentificationViewModel, Controls.RootViewControl>
    {
        ICommand _goToForgetId;
        ICommand _goToForgetPassword;
        ICommand _goToRequestAccess;
        public AuthentificationView()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            InitializeComponent();
            // Without these bindings the two layouts would inherit the view model as context and
            // could not reach the Navigate commands below.
            ForgotLayout.BindingContext = this;
            RequestAccess.BindingContext = this;
           
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Handler for text changes that asks the view model to re-check, on every edit, whether
        /// validation is allowed.
        /// </summary>
        public void RefreshButton(object sender, TextChangedEventArgs e)
        {
            (ViewModel).CanValidate();
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand NavigateToForgetId => _goToForgetId ?? (_goToForgetId = new Command(async () => await GoToForgetId()));

        public ICommand NavigateToForgetPassword => _goToForgetPassword ?? (_goToForgetPassword = new Command(async () => await GoToForgetPassword()));

        /// <summary>
        /// Unlike the two commands above, this one logs no analytics event before navigating.
        /// </summary>
        public ICommand NavigateToRequestAccess => _goToRequestAccess ?? (_goToRequestAccess = new Command(async () => await App.Container.Resolve<INavigationService>().NavigateToInsideParentAsync<RequestAccessViewModel>()));

        private async Task GoToForgetId()
        {
            // Both logging calls share this event name and differ only in the "Action" value.
            App.Container.Resolve<IAnalyticsService>().LogEvent("Action Authentification", new Dictionary<string, string> { { "Action", "Id oublié" } });
            await App.Container.Resolve<INavigationService>().NavigateToInsideParentAsync<ForgetIdViewModel>();
        }

        private async Task GoToForgetPassword()
        {
            App.Container.Resolve<IAnalyticsService>().LogEvent("Action Authentification", new Dictionary<string, string> { { "Action", "Mdp oublié" } });
            await App.Container.Resolve<INavigationService>().NavigateToInsideParentAsync<ForgetPasswordViewModel>();
        }
    }
}
