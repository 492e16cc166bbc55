using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Xamarin.Forms;
using static Quasarel.AppDonneur.Core.Configuration.Config;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// Classic web sign-in: LoginCommand opens the sign-in page in the browser; when the app comes
    /// back on the login return URL (App.AuthDeeplinkUrl), the screen completes the sign-in, loads
    /// the donor and opens the profile.
    /// </summary>
    public class AuthentificationViewModel : QuasarelViewModelBase
    {
        private readonly IAuthentificationService _authentificationService;
        private readonly IProfileService _profileService;
        private Command _loginCommand;

        public AuthentificationViewModel(INavigationService navigationService,
            IAuthentificationService authentificationService,
            IProfileService profileService,
            ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _authentificationService = authentificationService;
            _profileService = profileService;
        }

        public override string Title => Labels.AuthentificationTitle;

        public override string AnalyticsViewName => "Authentification";

        public override bool IsProfileVisible => false;

        public override bool IsProfileActiveVisible => true;

        public ICommand LoginCommand => _loginCommand ?? (_loginCommand = new Command(Login));

        /// <summary>
        /// The sign-in page is not opened again while a return is being handled.
        /// </summary>
        public bool CanValidate() => !IsBusy;

        public override async Task InitializeAfterNavigationAsync()
        {
            var responseUrl = App.AuthDeeplinkUrl;
            if (!string.IsNullOrEmpty(responseUrl) && responseUrl.StartsWith(AppConfig.ClassicUserAuthLoginReturnUrl))
            {
                // Used once: HomeView opens this screen again while the link is still set.
                App.AuthDeeplinkUrl = null;
                await ProcessDataLoad(() => CompleteSignIn(responseUrl));
            }
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

#pragma warning disable CS0618 // The classic user sign-in members are marked obsolete.
        private void Login()
        {
            if (!CanValidate())
            {
                return;
            }
            AnalyticsService.LogEvent("Action Authentification", new Dictionary<string, string> { { "Action", "Connexion" } });
            _authentificationService.LoginAsUserAsync();
        }

        private async Task CompleteSignIn(string responseUrl)
        {
            _authentificationService.ProcessUserAuth(responseUrl);
            await _profileService.LoadDonneurAsync();

            // A refused or failed return leaves no donor, and the screen stays on the sign-in
            // button.
            if (_profileService.IsConnected)
            {
                await NavigationService.NavigateToInsideParentAsync<ProfileViewModel>();
                await NavigationService.RemoveBackStackExceptRootAsync();
            }
        }
#pragma warning restore CS0618
    }
}
