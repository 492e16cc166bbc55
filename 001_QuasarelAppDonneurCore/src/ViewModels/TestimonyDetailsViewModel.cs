using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;
using Labels = Quasarel.AppDonneur.Core.Resources.Labels;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// TestimonyDetailsViewModel
    /// </summary>
    public class TestimonyDetailsViewModel : QuasarelViewModelBase<TestimonyDetailsViewModelParameter>
    {
        #region   Private Members
        private readonly INavigationService _navigationService;
        private readonly ITestimonyService _testimonyService;
        private readonly IPopupService _popupService;
        private int _indexCurrentNews;

        #endregion

        #region Constructor
        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="navigationService">navigationService</param>
        /// <param name="testimonyService">testimonyService</param>
        /// <param name="logProvider">logProvider</param>
        /// <param name="popupService">popupService</param>
        public TestimonyDetailsViewModel(ILogProvider logProvider, INavigationService navigationService, ITestimonyService testimonyService, IPopupService popupService) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _testimonyService = testimonyService;
            _popupService = popupService;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Nom de l'écran à loguer dans les statistiques.
        /// </summary>
        public override string AnalyticsViewName => "Détails témoignage";

        /// <summary>
        /// Current Testimony of list
        /// </summary>
        public Testimony CurrentTestimony
        {
            get
            {
                // Guards both ends so the getter returns null instead of throwing while the list
                // is empty or the index is stale after a reload with fewer items.
                if (ListTestimonials != null && IndexCurrentNews >= 0 && IndexCurrentNews < ListTestimonials.Count())
                {
                    // ElementAt on an ObservableCollection indexes directly; the range check above
                    // keeps it from throwing.
                    return ListTestimonials.ElementAt(IndexCurrentNews);
                }

                return null;
            }
        }

        /// <summary>
        /// Index of current news
        /// </summary>
        public int IndexCurrentNews
        {
            get => _indexCurrentNews;
            set
            {
                // SetProperty reports a change only when the value differs, so the dependent
                // notifications below fire only on a real move.
                if (SetProperty(ref _indexCurrentNews, value))
                {
                    // CurrentTestimony, CanGoPrevious and CanGoNext are computed, so they raise
                    // nothing themselves; bindings would keep showing the old testimony and button
                    // states without these calls.
                    NotifyPropertyChanged(nameof(CurrentTestimony));
                    NotifyPropertyChanged(nameof(CanGoPrevious));
                    NotifyPropertyChanged(nameof(CanGoNext));
                }
            }
        }

        /// <summary>
        /// Number of max news in the list to display
        /// </summary>
        public int MaxNews => ListTestimonials.Count();

        /// <summary>
        /// Can go to next testimony
        /// </summary>
        public bool CanGoNext => (IndexCurrentNews + 1) < ListTestimonials.Count();

        /// <summary>
        /// Can go to the previous page
        /// </summary>
        public bool CanGoPrevious => (IndexCurrentNews - 1) >= 0;

        /// <summary>
        /// Title of the screen
        /// </summary>
        public override string Title => string.Empty;

        /// <summary>
        /// List of news
        /// </summary>
        private ObservableCollection<Testimony> _listTestimonials = new ObservableCollection<Testimony>();

        /// <summary>
        /// List of the news to display
        /// </summary>
        public ObservableCollection<Testimony> ListTestimonials
        {
            get => _listTestimonials;
            set
            {
                // A reload replaces the whole collection instead of mutating it, so the computed
                // properties must be re-announced here for bindings to follow the new list.
                if (SetProperty(ref _listTestimonials, value))
                {
                    NotifyPropertyChanged(nameof(CurrentTestimony));
                    NotifyPropertyChanged(nameof(CanGoPrevious));
                    NotifyPropertyChanged(nameof(CanGoNext));
                }
            }
        }

        /// <summary>
        /// IsDataAvailable
        /// </summary>
        private bool _isDataAvailable;
        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        /// <summary>
        /// IsDataError
        /// </summary>
        private bool _isDataError;
        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Goes to the previous page
        /// </summary>
        public ICommand PreviousPageCommand => new Command(() => ChangePage(-1));

        /// <summary>
        /// Goes to the following page
        /// </summary>
        public ICommand NextPageCommand => new Command(() => ChangePage(1));

        /// <summary>
        /// Reloads the testimonials
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await LoadNews());

        #endregion

        #region Methods
        /// <summary>
        /// Initialize Async
        /// </summary>
        /// <returns></returns>
        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadNews();
        }

        /// <summary>
        /// Before navigation
        /// </summary>
        /// <returns></returns>
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Loads the news from server
        /// </summary>
        /// <returns></returns>
        private async Task LoadNews()
        {
            {
                // IsBusy is set before the try so the finally block always clears it, even when
                // the service call or the popup throws.
                IsBusy = true;
                try
                {
                    //Ce cas ne devrait jamais arriver. Il est mis en place dans le cas où une notification serait reçue par erreur
                    if(Parameter?.TestimonialsList == null)
                    {
                        // Fallback when navigation brought no list, for example on a stray
                        // notification; the result is copied into a fresh collection so the setter
                        // fires its notifications.
                        var listFromApi = await _testimonyService.GetTestimonials();
                        ListTestimonials = new ObservableCollection<Testimony>(listFromApi);
                    }
                    else
                    {
                        ListTestimonials = new ObservableCollection<Testimony>(Parameter.TestimonialsList);
                    }

                    // The requested index is applied only when it is below the list count;
                    // otherwise the previous index stays, and CurrentTestimony returns null if
                    // that is out of range. A negative index passes this check, leaving
                    // CurrentTestimony null and CanGoPrevious false.
                    if (this.Parameter?.TestimonyIndex != null && this.Parameter.TestimonyIndex < ListTestimonials.Count)
                    {
                        IndexCurrentNews = this.Parameter.TestimonyIndex.GetValueOrDefault();
                    }

                    // An empty result is treated as an error, so the screen shows the error state
                    // rather than a blank card.
                    if (ListTestimonials != null && ListTestimonials.Any())
                    {
                        IsDataAvailable = true;
                        IsDataError = false;
                    }
                    else
                    {
                        IsDataAvailable = false;
                        IsDataError = true;
                    }

                }
                catch (Exception exception)
                {
                    Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, exception);
                    // The popup is awaited before the flags change, so the error state appears
                    // only after it is dismissed.
                    await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
                    IsDataAvailable = false;
                    IsDataError = true;
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Change the page by adding or substracting the number given in parameter
        /// </summary>
        /// <param name="numberOfPage">The value can be between -X and X where X is MaxNews</param>
        private void ChangePage(int numberOfPage)
        {
            // Moves only when the step points toward an existing neighbour; a step of 0 does
            // nothing.
            if ((numberOfPage > 0 && CanGoNext) || (numberOfPage < 0 && CanGoPrevious))
            {
                IndexCurrentNews += numberOfPage;
                // Clamping keeps the index in [0, Count-1] for larger steps. With 5 items at index
                // 3, a step of 4 gives 7, clamped to 4.
                if (IndexCurrentNews < 0)
                {
                    IndexCurrentNews = 0;
                }
                if (IndexCurrentNews >= ListTestimonials.Count())
                {
                    IndexCurrentNews = ListTestimonials.Count() - 1;
                }
            }
        }
        #endregion
    }
}
