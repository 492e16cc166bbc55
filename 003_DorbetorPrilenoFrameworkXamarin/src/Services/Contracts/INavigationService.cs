using System;
using System.Threading.Tasks;
using Autofac;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Opens screens by view model type, rebuilds stacks from deep links and manages the back stack.
    /// </summary>
    public interface INavigationService
    {
        bool IsInitialized { get; }

        bool CanGoBack { get; }

        /// <summary>
        /// True when hostView sits above the root of the current stack.
        /// </summary>
        bool ViewCanGoBack(Page hostView);

        /// <summary>
        /// Keeps the container and opens the first screen.
        /// </summary>
        Task InitializeAsync<TViewModel>(ILifetimeScope container) where TViewModel : ViewModelBase;

        Task InitializeFromDeeplinkAsync(Uri deeplink, ILifetimeScope container);

        Task NavigateToDeepLinkAsync(Uri deeplink);

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel, TParam>(TParam parameter) where TViewModel : ViewModelBase<TParam>;

        Task NavigateToInsideParentAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToInsideParentAsync<TViewModel, TParam>(TParam parameter) where TViewModel : ViewModelBase<TParam>;

        Task NavigateToTopLevelAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task RemoveLastFromBackStackAsync();

        Task RemoveBackStackExceptRootAsync();

        Task RemoveBackStackAsync();

        /// <summary>
        /// Pops the current page and hands parameter to the previous view model.
        /// </summary>
        Task GoBackAsync(object parameter = null);
    }
}
