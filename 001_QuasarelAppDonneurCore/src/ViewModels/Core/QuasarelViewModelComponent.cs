/*
 * Holds the data-load, error, retry, analytics and profile-navigation logic shared by both
 * view-model base classes. It works on the host passed to the constructor and writes state back
 * through IQuasarelViewModelBase. ProcessDataLoad runs a load action while the host is busy. On an
 * exception it logs and passes ShowDataLoadError a retry that reruns itself; ShowDataLoadError
 * raises the network flag or the generic error flag and publishes a RetryCommand.
 * ProcessViewAppearing logs the screen name to analytics.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels.Core
{
    /// <summary>
    /// QuasarelViewModelComponent
    /// </summary>
    public class QuasarelViewModelComponent
    {
        #region   Public Properties
        /// <summary>
        /// Gets the QuasarelViewModelBase
        /// </summary>
        public IQuasarelViewModelBase HostViewModel { get; private set; }

        /// <summary>
        /// Go to profile command
        /// </summary>
        public ICommand GoToProfileCommand => new Command(async () => 
        {
            // A new Command is built on each read of the property, and the profile service is
            // resolved on each run. A connected user goes to the profile screen; otherwise the
            // configuration flag picks the authentication screen.
            if (App.Container.Resolve<IProfileService>().IsConnected)
            {
               await HostViewModel.NavigationService.NavigateToInsideParentAsync<ProfileViewModel>();
            }
            else
            {
                if (AppConfig.IsClassicUserAuth)
                {
                    await HostViewModel.NavigationService.NavigateToInsideParentAsync<AuthentificationViewModel>();
                 
                }
                else
                {
                    
                    await HostViewModel.NavigationService.NavigateToInsideParentAsync<AuthenticationEmailViewModel>();
                }
            } 
        });

        #endregion

        #region   Constructors
        /// <summary>
        /// public Constructor
        /// </summary>
        public QuasarelViewModelComponent(IQuasarelViewModelBase hostViewModel)
        {
            HostViewModel = hostViewModel;
        }
        #endregion

        #region   Public methods
        /// <summary>
        /// Method ShowDataLoadError
        /// </summary>
        /// <param name="retryAction">retryAction</param>
        /// <param name="fetchedFromNetwork">fetchedFromNetwork</param>
        public void ShowDataLoadError(Func<Task> retryAction, bool fetchedFromNetwork = true)
        {
            // The network case is chosen only for network loads with no Internet access. With
            // fetchedFromNetwork false, for example, the generic error flag is set even when the
            // device is offline.
            if (fetchedFromNetwork && Connectivity.NetworkAccess != NetworkAccess.Internet)
                HostViewModel.IsNetworkUnavailable = true;
            else
                HostViewModel.IsDataLoadError = true;

            HostViewModel.RetryCommand = new Command(async () =>
            {
                HostViewModel.IsDataLoadError = false;
                HostViewModel.IsNetworkUnavailable = false;
                // Cleared before the retry runs, so the new RetryCommand that a failed
                // ProcessDataLoad sets is kept.
                HostViewModel.RetryCommand = null;

                await retryAction();
            });
        }

        /// <summary>
        /// Method ProcessDataLoad
        /// </summary>
        /// <param name="loadAction">loadAction</param>
        /// <param name="fetchedFromNetwork">fetchedFromNetwork</param>
        public async Task ProcessDataLoad(Func<Task> loadAction, bool fetchedFromNetwork = true)
        {
            // IsBusy is reset in finally, so it returns to false whether the load succeeds or
            // throws.
            HostViewModel.IsBusy = true;

            try
            {
                await loadAction();
                // These flags change only after loadAction completes without throwing.
                // IsDataLoaded is set here but never reset to false.
                HostViewModel.IsDataLoadError = false;
                HostViewModel.IsNetworkUnavailable = false;
                HostViewModel.IsDataLoaded = true;
            }
            catch (Exception ex)
            {
                HostViewModel.GetLogger().Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                // The retry passes only loadAction, so later attempts use the default
                // fetchedFromNetwork of true. A retry that fails again comes back through this
                // catch and sets a fresh RetryCommand.
                ShowDataLoadError(() => ProcessDataLoad(loadAction), fetchedFromNetwork);
            }
            finally
            {
                HostViewModel.IsBusy = false;
            }
        }

        /// <summary>
        /// Method ProcessViewAppearing
        /// </summary>
        public void ProcessViewAppearing()
        {
            LogPageStarted();
        }

        /// <summary>
        /// Log à chaque ouverture de page les analytics <see cref="IAnalyticsService"/>.
        /// </summary>
        public void LogPageStarted()
        {
            // AnalyticsViewName is null by default in the base classes, so hosts that don't
            // override it log nothing.
            if (!string.IsNullOrEmpty(HostViewModel.AnalyticsViewName))
            {
                HostViewModel.AnalyticsService.LogNavigation(HostViewModel.AnalyticsViewName);
            }
        }

        #endregion
    }
}
