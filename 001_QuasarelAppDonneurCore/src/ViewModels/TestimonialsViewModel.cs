/*
 * Loads the testimonial list for the side-menu page and exposes its state to the view.
 * LoadTestimonials runs after navigation inside ProcessDataLoad, or directly from RefreshCommand.
 * It replaces the collection, sets IsDataAvailable and IsDataError as a pair, and shows an error
 * popup on failure. Clicking a testimonial or the more button opens the details page with the
 * whole list and a starting index.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// Page Temoignages du side-menu
    /// </summary>
    public class TestimonialsViewModel : QuasarelViewModelBase
    {
        #region Private

        private readonly ITestimonyService _testimonyService;
        private readonly IPopupService _popupService;

        /// <summary>
        /// LoadTestimonials always sets this and _isDataError to opposite values; both are false
        /// until the first load.
        /// </summary>
        private bool _isDataAvailable;
        private bool _isDataError;
        private ObservableCollection<Testimony> _listOfTestimonials;

        #endregion

        #region Ctor

        /// <summary>
        /// Constructeur de TestimonialsViewModel
        /// </summary>
        public TestimonialsViewModel(ILogProvider logProvider,
            INavigationService navigationService,
            ITestimonyService testimonyService,
            IPopupService popupService)
            : base(logProvider, navigationService)
        {
            _testimonyService = testimonyService;
            _popupService = popupService;
        }

        #endregion

        #region Properties AnalyticsService

        public override string Title => Labels.TestimonialsTitle;

        public override string AnalyticsViewName => "Témoignages";

        #endregion

        #region Public Properties

        /// <summary>
        /// Liste des témoignages
        /// </summary>
        public ObservableCollection<Testimony> ListOfTestimonials
        {
            get { return _listOfTestimonials; }

            set
            {
                // IsBottomTestimonyButtonVisible is derived from this list, so it is re-announced
                // only when SetProperty reports a change.
                if (SetProperty(ref _listOfTestimonials, value))
                {
                    NotifyPropertyChanged(nameof(IsBottomTestimonyButtonVisible));
                }
            }
        }

        /// <summary>
        /// Si il y a des données
        /// </summary>
        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        /// <summary>
        /// Si il y a des erreurs
        /// </summary>
        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }

        /// <summary>
        /// Si le bouton permettant d'afficher plus de 2 témoignages est visible
        /// </summary>
        public bool IsBottomTestimonyButtonVisible
        {
            get
            {
                // Example: 3 testimonials show the button; 2 or fewer, or no list at all, hide it.
                return ListOfTestimonials != null && ListOfTestimonials.Count > 2;
            }
        }

        #endregion

        #region Public Commands 

        /// <summary>
        /// Commmande lors du clique sur un témoignage
        /// </summary>
        public ICommand TestimonyClickedCommand
        {
            // The click parameter arrives as an object and is checked inside GoToTestimony.
            get => new Command(async (object testimony) => await GoToTestimony(testimony));
        }

        /// <summary>
        /// Commande pour aller sur l'écran d'envoi de son témoignage
        /// </summary>
        public ICommand SendTestimonyCommand => new Command(() =>
        {
            // Any exception from sending is logged at Critical level and is not shown to the user.
            try
            {
                _testimonyService.SendTestimony();
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Critical, exception: e);
            }
        });

        /// <summary>
        /// Commande lors du clique sur le bouton permettant d'afficher plus de 2 témoignages
        /// </summary>
        public ICommand MoreTestimonialsClickedCommand
        {
            // Shares GoToTestimony with the item click; a parameter that is not a Testimony, such
            // as null, opens the details at index 0.
            get => new Command(async (object testimony) => await GoToTestimony(testimony));
        }

        /// <summary>
        /// Commande pour rafraîchir les témoignages
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await LoadTestimonials());

        #endregion

        #region Private Methods

        /// <summary>
        /// Redirection vers la page d'informations d'un témoignage
        /// </summary>
        /// <param name="testimonyObject"></param>
        /// <returns></returns>
        private async Task GoToTestimony(object testimonyObject)
        {
            Testimony testimony = null;
            int index = 0;

            if (testimonyObject is Testimony)
            {
                testimony = (Testimony)testimonyObject;
            }

            // IndexOf relies on the testimony's equality, so the first equal item wins when
            // duplicates compare equal; an item not found also keeps index 0.
            if(testimony != null && ListOfTestimonials.Contains(testimony))
            {
                index = ListOfTestimonials.IndexOf(testimony);
            }

            // The details page receives the whole current list together with the start index.
            var param = new TestimonyDetailsViewModelParameter
            {
                TestimonyIndex = index,
                TestimonialsList = ListOfTestimonials
            };

            await NavigationService.NavigateToInsideParentAsync<TestimonyDetailsViewModel, TestimonyDetailsViewModelParameter>(param);
        }

        /// <summary>
        /// Chargement des témoignages
        /// </summary>
        /// <returns></returns>
        private async Task LoadTestimonials()
        {
            // IsBusy is raised here directly, so the refresh path, which calls this method without
            // ProcessDataLoad, is also marked busy; finally clears it on every path.
            IsBusy = true;

            try
            {
                // A null result makes the ObservableCollection constructor throw
                // ArgumentNullException, which the catch block handles as a load error.
                ListOfTestimonials = new ObservableCollection<Testimony>(await _testimonyService.GetTestimonials());

                if (ListOfTestimonials != null && ListOfTestimonials.Any())
                {
                    IsDataAvailable = true;
                    IsDataError = false;
                }
                else
                {
                    // An empty list sets the same flags as a failure, but without logging or a
                    // popup.
                    IsDataAvailable = false;
                    IsDataError = true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(LogLevel.Critical, exception: e);

                IsDataAvailable = false;
                IsDataError = true;

                // The popup is awaited inside the catch, so IsBusy stays true until ShowPopup's
                // task completes.
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            // Loading starts only after navigation, through the base-class ProcessDataLoad
            // wrapper.
            await ProcessDataLoad(LoadTestimonials);
        }

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        #endregion
    }
}
