/*
 * Decides the first screen after start-up. After navigation it fetches upgrade information and
 * routes to the upgrade or maintenance screen, the personal-data consent screen, a pending deep
 * link, or home. Consent settings that are missing or older than 180 days lead to the
 * personal-data screen, whose post-validation action reopens this screen so the checks run again.
 * The routes other than upgrade call RemoveBackStack so that back cannot return here.
 */
using System;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Views;
using Microsoft.AppCenter.Analytics;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class LoadingScreenViewModel : QuasarelViewModelBase
    {
        private readonly ICacheService _cacheService;
        private readonly ISettingsService _settingsService;
        private readonly IMustUpgradeService _mustUpgradeService;
        private readonly IPopupService _popupService;

        public LoadingScreenViewModel(ILogProvider logProvider,
            INavigationService navigation,
            ICacheService cacheService,
            ISettingsService settingsService,
            IMustUpgradeService mustUpgradeService,
            IPopupService popupService) : base(logProvider, navigation)
        {
            _cacheService = cacheService;
            _settingsService = settingsService;
            _mustUpgradeService = mustUpgradeService;
            _popupService = popupService;
        }

        public override string Title => string.Empty;

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadDataAsync, true);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

	    private async Task LoadDataAsync()
	    {
		    var infos = await _mustUpgradeService.GetMustUpgrade(true);
		    // MustUpgrade is compared with true, so null counts as no upgrade; maintenance alone
		    // also leads to the upgrade screen.
		    if (infos.MustUpgrade == true || infos.InMaintenance)
		    {
			    var parameter = new MustUpgradeViewModelParameter() { InMaintenance = infos.InMaintenance, MustUpgrade = infos.MustUpgrade == true};
			    await NavigationService.NavigateToAsync<MustUpgradeViewModel, MustUpgradeViewModelParameter>(
				    parameter);
			    await NavigationService.RemoveBackStackAsync();
		    }
		    else
		    {
				var settings = await _settingsService.GetPersonalDataSettings();
				// Stale means saved before now minus 180 days: a save 200 days ago routes to the
				// personal-data screen, a save 100 days ago does not.
				if (settings == null || (settings?.LastSaved ?? DateTime.MinValue) < DateTime.Now.AddDays(-180))
                {
                    var parameter = new PersonalDataViewModelParameter() { PostValidationAction = PostValidationAction };
                    await NavigationService.NavigateToAsync<PersonalDataViewModel, PersonalDataViewModelParameter>(
                        parameter);
                    RemoveBackStack();
                }
                else
                {
                    // Analytics and diagnostics are started only once consent settings exist and
                    // are recent.
                    AnalyticsService.Initialize(settings.IsAnalyicsEnabled, settings.IsDiagnosticsEnabled);

					if (App.DeeplinkUri == null)
					{
                        // The info-screen popup is skipped while either kind of deep link is
                        // pending.
                        if (!string.IsNullOrEmpty(infos.InfoScreen) && App.DeeplinkUri == null && App.AuthDeeplinkUrl == null)
                        {
                            await _popupService.ShowInfoScreenPopup(infos.InfoScreen, infos.InfoScreenAction);                            
                        }

                        await NavigationService.NavigateToAsync<HomeViewModel>();
                        RemoveBackStack();
				    }
				    else
				    {                    
					    await App.RequestDeeplink(App.DeeplinkUri);
                        RemoveBackStack();
                    }
				    // Cleared after either route so a later pass through this screen does not
				    // handle the same link again.
				    App.DeeplinkUri = null;
                }
            }
        }

		/// <summary>
		/// Removes every page below the top one, keeping only the newly shown page: with stack [A,
		/// B, C], max starts at 1, B is removed, then A, leaving [C].
		/// </summary>
		private void RemoveBackStack()
		{
			var currentPage = Xamarin.Forms.Application.Current.MainPage;
			var max = currentPage.Navigation.NavigationStack.Count - 2;
			while (currentPage.Navigation.NavigationStack.Count > 1)
			{
				var page = currentPage.Navigation.NavigationStack[max];
				currentPage.Navigation.RemovePage(page);
				max--;
			}
		}

		/// <summary>
		/// Reopens this screen so the upgrade and consent checks run again with the newly saved
		/// settings.
		/// </summary>
		private async Task PostValidationAction()
        {
            await NavigationService.NavigateToAsync<LoadingScreenViewModel>();
        }
    }
}
