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
    public abstract class QuasarelViewModelBase<T> : ViewModelBase<T>, IQuasarelViewModelBase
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
        /// <summary>
        /// Same contract as the non-generic base; a change in one of the two classes should be made
        /// in the other too.
        /// </summary>
        public bool IsDataLoadError
        {
            get => _isDataLoadError;
            set => SetProperty(ref _isDataLoadError, value);
        }

        /// <summary>
        /// Gets or sets is the network unavailable
        /// </summary>
        private bool _isNetworkUnavailable;
        public bool IsNetworkUnavailable
        {
            get => _isNetworkUnavailable;
            set => SetProperty(ref _isNetworkUnavailable, value);
        }

        /// <summary>
        /// Retry Command to make a new request
        /// </summary>
        private ICommand _retryCommand;
        public ICommand RetryCommand
        {
            get => _retryCommand;
            // Set by the component on failure and cleared to null when a retry starts.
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

        public virtual bool IsProfileVisible => true;

        public virtual bool IsProfileActiveVisible => false;

        public ICommand GoToProfileCommand 
        {
            get
            {
                return Component.GoToProfileCommand;
            }
        }

        /// <summary>
        /// Exposed explicitly so the component can navigate on behalf of the host.
        /// </summary>
        INavigationService IQuasarelViewModelBase.NavigationService => this.NavigationService;


        /// <summary>
        /// Gets the error retry message
        /// </summary>
        public virtual string DataLoadErrorMessage => Resources.Labels.ErrorMessage;

        /// <summary>
        ///  Gets the AnalyticsService
        /// </summary>
        public IAnalyticsService AnalyticsService => App.Container.Resolve<IAnalyticsService>();

        /// <summary>
        /// Nom de l'écran à loguer dans les statistiques.
        /// </summary>
        public virtual string AnalyticsViewName => null;

        #endregion

        #region   Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public QuasarelViewModelBase(ILogProvider logProvider, INavigationService navigation) : base(logProvider, navigation)
        {
            // Component is created in the constructor, so GoToProfileCommand and the load helpers
            // are usable as soon as the view model exists.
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
            // Analytics logging happens only when AnalyticsViewName is non-empty; subclasses that
            // keep the null default are not logged.
            Component.ProcessViewAppearing();
        }
        #endregion
    }
}
