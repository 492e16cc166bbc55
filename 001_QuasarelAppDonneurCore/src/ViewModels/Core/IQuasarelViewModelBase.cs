using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Quasarel.AppDonneur.Core.ViewModels.Core
{
    /// <summary>
    /// Interface of ViewModel:
    /// Implements PRILENO <see cref="IViewModel"/>.
    /// Provide <see cref="Component"/>, <see cref="AnalyticsService"/> and <see cref="AnalyticsViewName"/>
    /// </summary>
    public interface IQuasarelViewModelBase: IViewModel
    {
        /// <summary>L'id de ce component pour l'analytics service.</summary>
        QuasarelViewModelComponent Component { get; }
        /// <summary><see cref="IAnalyticsService"/></summary>
        IAnalyticsService AnalyticsService { get; }
        /// <summary>
        /// Screen name sent to the analytics service when the user navigates here.
        /// </summary>
        string AnalyticsViewName { get; }

        /// <summary>
        /// Set with DataLoadErrorMessage when a load fails, so the view can show the error.
        /// </summary>
        bool IsDataLoadError { get; set; }

        /// <summary>
        /// Tells a network failure apart from any other load error.
        /// </summary>
        bool IsNetworkUnavailable { get; set; }

        /// <summary>
        /// True while a load runs; screens use it to block a second load.
        /// </summary>
        bool IsBusy { get; set; }

        bool IsDataLoaded { get; set; }

        string DataLoadErrorMessage { get; }

        /// <summary>
        /// Runs the retry action given to ShowDataLoadError.
        /// </summary>
        ICommand RetryCommand { get; set; }

        /// <summary>Is a profile Button visible.</summary>
        bool IsProfileVisible { get; }

        /// <summary>On go to profile.</summary>
        ICommand GoToProfileCommand { get; }


        /// <summary>
        /// Navigation goes through this service, not straight through Xamarin.Forms pages.
        /// </summary>
        INavigationService NavigationService { get; }

        ILog GetLogger();

        /// <summary>
        /// fetchedFromNetwork false marks the failure as local, so it is not reported as lost
        /// network.
        /// </summary>
        void ShowDataLoadError(Func<Task> retryAction, bool fetchedFromNetwork = true);

        /// <summary>
        /// Runs loadAction and sets the busy, loaded and error flags around it.
        /// </summary>
        Task ProcessDataLoad(Func<Task> loadAction, bool fetchedFromNetwork = true);
    }
}
