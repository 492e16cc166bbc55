/*
 * Backs the About screen. It formats the app version for display and exposes lazily created
 * commands that open the legal notice, terms and developer settings pages inside the current
 * parent. It also counts taps on the version label to flip a developer-mode flag. Every navigation
 * goes through the base class's NavigationService, and both initialization hooks return
 * immediately.
 */
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AboutViewModel : QuasarelViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IEmbeddedResourcesService _embeddedResourcesService;
        private readonly IAppInfoService _appInfoService;

        private Command _navigateToLegalNotice;
        private Command _navigateToTermsAndConditions;
        private Command _navigateToDeveloperSettings;
        private Command _versionTapCommand;
        /// <summary>
        /// Counts taps since the last developer-mode toggle. Only VersionTap resets it, after it
        /// reaches the threshold, so taps keep adding up for the life of this view model instance.
        /// </summary>
        private int _versionTapCpt = 0;
        private bool _isDeveloperMode = false;


        public AboutViewModel(ILogProvider logProvider,
            INavigationService navigationService,
            IEmbeddedResourcesService embeddedResourcesService,
            IAppInfoService appInfoService)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _embeddedResourcesService = embeddedResourcesService;
            _appInfoService = appInfoService;
        }

        public override string Title => Labels.AboutTitle;

        public override string AnalyticsViewName => "A propos";

        /// <summary>
        /// Recomputed on every read by inserting the version from the app info service into the
        /// localized AboutVersionText format string.
        /// </summary>
        public string VersionText
        {
            get
            {
                string version = _appInfoService.GetAppVersion();
                return string.Format(Labels.AboutVersionText, version);
            }
        }

        public bool IsDeveloperMode
        {
            get => _isDeveloperMode;
            set => SetProperty(ref _isDeveloperMode, value);
        }

        /// <summary>
        /// Each command is built on first access and cached in its backing field, so later reads of
        /// the property return the same instance.
        /// </summary>
        public ICommand NavigateToLegalNotice => _navigateToLegalNotice ?? (_navigateToLegalNotice = new Command(async () =>
        {
            await GoToLegalNotice();
        }));

        public ICommand NavigateToTermsAndConditions => _navigateToTermsAndConditions ?? (_navigateToTermsAndConditions = new Command(async () =>
        {
            await NavigateToTermsAndConditionsAsync();
        }));

        public ICommand NavigateToDeveloperSettings => _navigateToDeveloperSettings ?? (_navigateToDeveloperSettings = new Command(async () =>
        {
            await NavigateToDeveloperSettingsAsync();
        }));

        public ICommand VersionTapCommand => _versionTapCommand ?? (_versionTapCommand = new Command(() =>
        {
            VersionTap();
        }));

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        private async Task GoToLegalNotice()
        {
            await NavigationService.NavigateToInsideParentAsync<LegalNoticeViewModel>();
        }

        private async Task NavigateToTermsAndConditionsAsync()
        {
            await NavigationService.NavigateToInsideParentAsync<TermsAndConditionsViewModel>();
        }

        private async Task NavigateToDeveloperSettingsAsync()
        {
            await NavigationService.NavigateToInsideParentAsync<DeveloperSettingsViewModel>();
        }

        /// <summary>
        /// Every seventh tap toggles IsDeveloperMode and resets the counter. Taps 1 to 6 only
        /// increment, tap 7 turns the mode on and tap 14 turns it off again. SetProperty in the
        /// setter notifies the view of each flip.
        /// </summary>
        private void VersionTap()
        {
            _versionTapCpt++;
            if (_versionTapCpt >= 7)
            {
                IsDeveloperMode = !IsDeveloperMode;
                _versionTapCpt = 0;
            }
        }
    }
}
