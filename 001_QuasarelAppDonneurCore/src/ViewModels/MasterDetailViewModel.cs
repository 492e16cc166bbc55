/*
 * View model for the master-detail shell that, once navigation to it completes, makes sure the
 * application holds an app-level access token. InitializeAfterNavigationAsync calls LoginAsApp.
 * LoginAsApp asks the authentication service to log in as the app only when no token is present,
 * and it logs any failure instead of rethrowing, so the page still finishes loading.
 */
using System;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class MasterDetailViewModel : ViewModelBase
    {
        #region services
        IAuthentificationService _authentificationService;

        #endregion

        public MasterDetailViewModel(INavigationService navigationService, ILogProvider logProvider,
                                     IAuthentificationService authentificationService)
            : base(logProvider, navigationService)
        {
            _authentificationService = authentificationService;
        }

        public override string Title => "Master Details";

        public override async Task InitializeAfterNavigationAsync()
        {
            await LoginAsApp();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
        }

        private async Task LoginAsApp()
        {
            // Skips the login when a token already exists, so coming back to this page does not
            // request a new one.
            if (string.IsNullOrEmpty(_authentificationService.CurrentAppAccessToken))
            {
                try
                {
                    await _authentificationService.LoginAsAppAsync();
                }
                catch (Exception ex)
                {
                    // The failure is only logged and swallowed, so the empty-token check above
                    // simply runs again on the next navigation here.
                    Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                }
            }

        }
    }
}
