using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Quasarel.AppDonneur.Core.ViewModels.Core
{
    /// <summary>
    /// QuasarelViewModelBase
    /// </summary>
    public abstract class QuasarelViewModelBase : ViewModelBase, IQuasarelViewModelBase
    {
        #region   Public Properties
        /// <summary>
        ///  Gets the component
        /// </summary>
        public QuasarelViewModelComponent Component { get; private set; }

        /// <summary>
        /// Gets or sets is data load error
        /// </summary>
        private bool _isDataLoadError;
        public bool IsDataLoadError
        {
            get => _isDataLoadError;
            set => SetProperty(ref _isDataLoadError, value);
        }

        /// <summary>
        /// Retry Command to make a new request
        /// </summary>
        private ICommand _retryCommand;
        public ICommand RetryCommand
        {
            // Set by the component when a load fails and cleared to null when a retry starts, so
            // a view can bind to it to show or hide a retry control.
            get => _retryCommand;
            set => SetProperty(ref _retryCommand, value);
        }

        /// <summary>
        /// Gets or sets is data available
        /// </summary>
        private bool _isDataLoaded;
        public bool IsDataLoaded
        {
            get => _isDataLoaded;
            set => SetProperty(ref _isDataLoaded, value);
        }

        /// <summary>
        /// Gets or sets is no network
        /// </summary>
        private bool _isNetworkUnavailable;
        public bool IsNetworkUnavailable
        {
            get => _isNetworkUnavailable;
            set => SetProperty(ref _isNetworkUnavailable, value);
        }

        /// <summary>
        ///  Gets the AnalyticsService
        /// </summary>
        public IAnalyticsService AnalyticsService => App.Container.Resolve<IAnalyticsService>();

        /// <summary>
        /// Nom de l'écran à loguer dans les statistiques.
        /// </summary>
        public virtual string AnalyticsViewName => null;

        /// <summary>
        /// Gets the error retry message
        /// </summary>
        public virtual string DataLoadErrorMessage => Resources.Labels.ErrorMessage;

        public virtual bool IsProfileVisible => true;

        public virtual bool IsProfileActiveVisible => false;

        public ICommand GoToProfileCommand
        {
            get
            {
                // The component creates a new command on each read, so bindings get a fresh
                // instance every time.
                return Component.GoToProfileCommand;
            }
        }

        /// <summary>
        /// Explicit implementation gives the component access to the NavigationService inherited
        /// from the framework base.
        /// </summary>
        INavigationService IQuasarelViewModelBase.NavigationService => this.NavigationService;
        #endregion

        #region   Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public QuasarelViewModelBase(ILogProvider logProvider, INavigationService navigation) : base(logProvider, navigation)
        {
            // The component takes this instance as host and writes its flags back through
            // IQuasarelViewModelBase, so one copy of the load, error and navigation logic serves
            // both base classes.
            Component = new QuasarelViewModelComponent(this);
        }
        #endregion

        #region   Public methods
        /// <summary>
        /// Gets the Logger
        /// </summary>
        /// <returns>ILog</returns>
        public ILog GetLogger()
        {
            return Logger;
        }

        /// <summary>
        /// Method
        /// </summary>
        /// <param name="retryAction">retryAction</param>
        /// <param name="fetchedFromNetwork">fetchedFromNetwork</param>
        public void ShowDataLoadError(Func<Task> retryAction, bool fetchedFromNetwork = true)
        {
            Component.ShowDataLoadError(retryAction, fetchedFromNetwork);
        }

        /// <summary>
        /// ProcessDataLoad
        /// </summary>
        /// <param name="loadAction">loadAction</param>
        /// <param name="fetchedFromNetwork">fetchedFromNetwork</param>
        /// <returns>Task</returns>
        public async Task ProcessDataLoad(Func<Task> loadAction, bool fetchedFromNetwork = true)
        {
            await Component.ProcessDataLoad(loadAction, fetchedFromNetwork);
        }

        /// <summary>
        /// Method ViewAppearing
        /// </summary>
        public override void ViewAppearing()
        {
            base.ViewAppearing();
            // Runs after the base hook so a screen-view event is logged on every appearance, not
            // only the first.
            Component.ProcessViewAppearing();
        }
        #endregion
    }
}
