using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;

namespace Dorbetor.Prileno.Framework.Xamarin.ViewModels
{
    /// <summary>
    /// Base viewModel to extend in order to implement MVVM pattern.
    /// Can't be instanciated, this class must be derived.   
    /// </summary>
    public abstract class ViewModelBase : NotifyPropertyChangedBase, IViewModel
    {
        #region Fields
        private bool _isBackVisible;
        private bool _isBusy;
        #endregion

        #region Properties
        public abstract string Title { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Standard ViewModelBase constructor, it defines Name with FullName of derived class
        /// and retrieves Logger service give application developper in order to use in derived class.
        /// It also retrieves almost standard NavigationService.
        /// </summary>
        protected ViewModelBase(ILogProvider logProvider, INavigationService navigationService)
        {
            // The full type name identifies the logger, so every instance of one view model type
            // shares a log category.
            Name = GetType().FullName;
            // Throws if logProvider is null; Logger may still be null, which is why the calls
            // below use ?.
            Logger = logProvider.GetLogFor(Name);
            NavigationService = navigationService;
        }
        #endregion properties

        #region Properties.
        /// <summary>
        /// A new Command is built on every get, so bindings never share one instance.
        /// </summary>
        public virtual Command BackKeyPressedCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    // A derived view model returns true from OnBackKeyPressed to consume the key
                    // and stop the navigation back.
                    if (OnBackKeyPressed(BackKeyPressedSource.BackKey, obj) == false)
                    {
                        await NavigationService.GoBackAsync(obj);
                    }
                });
            }
        }

        public virtual bool IsBackVisible
        {
            get => _isBackVisible;
            set => SetProperty(ref _isBackVisible, value);
        }

        public virtual bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Indique sur l'initialisation du viewModel a déjà été effectuée
        /// </summary>
        public bool IsInitializedBeforeNavigation
        {
            get;
            private set;
        }

        /// <summary>
        /// Indique sur l'initialisation du viewModel a déjà été effectuée
        /// </summary>
        public bool IsInitializedAfterNavigation
        {
            get;
            private set;
        }
        #endregion

        #region Properties protected.
        /// <summary>
        /// Get/Set the ViewModel name, it must not be in UpperCase in order to be send on logger service
        /// </summary>
        protected virtual string Name { get; set; }

        /// <summary>
        /// Get Logger service instancietate from Logger Factory on constructor step
        /// </summary>
        protected ILog Logger { get; }

        /// <summary>
        /// Get Navigation service instanciate by IOC in constructor
        /// </summary>
        protected INavigationService NavigationService { get; }
        #endregion

        #region Methods public
        /// <summary>
        /// Méthode par défaut, n'effectue qu'un logger service. Virtual car peut être overridée par ViewModel derivé
        /// </summary>
        public virtual void ViewAppearing()
        {
            // The message is passed as a lambda so it is built only if the logger needs it.
            Logger?.Log(LogLevel.Info, () => GetViewAppearingLogMessage(), null, new { Name });
        }

        /// <summary>
        /// Méthode par défaut, est donc à utiliser ou à "oublier"
        /// </summary>
        public virtual void ViewDisappearing()
        {
        }

        /// <summary>
        /// The default returns false, which lets the navigation back go ahead.
        /// </summary>
        public virtual bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            return false;
        }

        /// <summary>
        /// Méthode à utiliser afin d'éviter les double appels à l'initialisation des viewModel, que ce soit lors de sauvegardes et restaurations
        /// ou d'un retour arrière (CanReuseViewModel = true).
        /// </summary>
        public async Task<bool> InitializeBeforeNavigationIfNecessaryAsync()
        {
            // The flag is set only after the await completes, so a failed initialization runs
            // again next time, and two overlapping calls can both run it.
            if (IsInitializedBeforeNavigation == false)
            {
                await InitializeBeforeNavigationAsync();
                // Returns true only to the call that actually ran the initialization.
                IsInitializedBeforeNavigation = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Méthode à utiliser afin d'éviter les double appels à l'initialisation des viewModel, que ce soit lors de sauvegardes et restaurations
        /// ou d'un retour arrière (CanReuseViewModel = true).
        /// </summary>
        public async Task<bool> InitializeAfterNavigationIfNecessaryAsync()
        {
            if (IsInitializedAfterNavigation == false)
            {
                await InitializeAfterNavigationAsync();
                IsInitializedAfterNavigation = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// permet d'init l'écran à l'envers du setup habituel dans les backs css
        /// </summary>
        public virtual Task InitializeGoBackAsync(object parameter = null)
        {
            // Back visibility follows the navigation stack when returning to this screen.
            IsBackVisible = NavigationService.CanGoBack;

            Logger?.Log(LogLevel.Info, () => InitializeGoBackLogMessage(), null, new { Name });

            return Task.FromResult(0);
        }
        #endregion

        #region Methods internal
        internal void UpdateNavigationVisibility(Page hostView)
        {
            // Uses the page's own position in the stack, not the service's current page.
            var isBackVisible = NavigationService.ViewCanGoBack(hostView);
            IsBackVisible = isBackVisible;
        }
        #endregion

        #region Methods virtual protected
        protected virtual string GetViewAppearingLogMessage()
        {
            return "ViewAppearing " + GetType().FullName;
        }

        protected virtual string InitializeGoBackLogMessage()
        {
            return "InitializeGoBack " + GetType().FullName;
        }
        #endregion

        #region Methods abstract
        public abstract Task InitializeBeforeNavigationAsync();

        public abstract Task InitializeAfterNavigationAsync();
        #endregion
    }
}
