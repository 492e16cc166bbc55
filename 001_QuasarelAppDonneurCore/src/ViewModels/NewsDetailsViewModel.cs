/*
 * Pager over the full news list that shows one item at a time, starting at the index passed in the
 * navigation parameter. After navigation, LoadNews fetches every item from the news service,
 * replaces ListNews and applies the starting index, then sets the available or error flags.
 * IndexCurrentNews is the only navigation state: CurrentNews, CanGoNext and CanGoPrevious are
 * derived from it and from ListNews, and both setters re-notify all three on change. The previous
 * and next commands move by one through ChangePage, which keeps the index inside the list.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class NewsDetailsViewModel : QuasarelViewModelBase<NewsDetailsViewModelParameter>
    {
        private readonly INavigationService _navigationService;
        private readonly INewsService _newsService;
        private readonly IPopupService _popupService;
        private int _indexCurrentNews;
        private bool _isDataAvailable;
        private bool _isDataError;
        private ObservableCollection<News> _listNews = new ObservableCollection<News>();

        public NewsDetailsViewModel(INavigationService navigationService
                                    , INewsService newsService, IPopupService popupService
                                    , ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _newsService = newsService;
            _popupService = popupService;
        }
        public override string AnalyticsViewName => "Détails d'actualité";

        #region "Properties"

        public News CurrentNews
        {
            get
            {
                // Returns null rather than throwing when the list is empty or the index is out of
                // range; with 3 items, index 3 gives null.
                return ListNews?.Count() > 0 && IndexCurrentNews >= 0 && IndexCurrentNews < ListNews.Count() ? ListNews.ElementAt(IndexCurrentNews) : null;
            }
        }

        public int IndexCurrentNews
        {
            get => _indexCurrentNews;
            set
            {
                if (SetProperty(ref _indexCurrentNews, value))
                {
                    NotifyPropertyChanged(nameof(CurrentNews));
                    NotifyPropertyChanged(nameof(CanGoPrevious));
                    NotifyPropertyChanged(nameof(CanGoNext));
                }
            }
        }

        public int MaxNews => ListNews.Count();

        /// <summary>
        /// With 3 items, moving next is allowed at indexes 0 and 1 and refused at 2.
        /// </summary>
        public bool CanGoNext => IndexCurrentNews + 1 < ListNews.Count();
        /// <summary>
        /// Depends only on the index, so it is true for any index above 0, even when the list is
        /// empty.
        /// </summary>
        public bool CanGoPrevious => IndexCurrentNews - 1 >= 0;

        public ObservableCollection<News> ListNews
        {
            get => _listNews;
            set
            {
                if (SetProperty(ref _listNews, value))
                {
                    NotifyPropertyChanged(nameof(CurrentNews));
                    NotifyPropertyChanged(nameof(CanGoPrevious));
                    NotifyPropertyChanged(nameof(CanGoNext));
                }
            }
        }

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }

        #endregion

        #region "Commands"

        /// <summary>
        /// Both commands pass a step of -1 or +1, and ChangePage ignores any step that the matching
        /// Can property forbids.
        /// </summary>
        public ICommand PreviousPageCommand => new Command(() => ChangePage(-1));

        public ICommand NextPageCommand => new Command(() => ChangePage(1));

        public ICommand RefreshCommand => new Command(async () => await LoadNews());
        #endregion

        public override string Title => string.Empty;

        #region Configuration and Init

        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadNews();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        private async Task LoadNews()
        {
            IsBusy = true;
            try
            {
                var listNews = await _newsService.GetNews();
                // Assigning a new collection, rather than changing the contents of the old one,
                // goes through the ListNews setter so the derived properties are re-notified.
                ListNews = new ObservableCollection<News>(listNews);
                // With a null Parameter or a null NewsIndex the lifted comparison is false and the
                // index stays as it was; NewsIndex 5 against 3 items is likewise ignored.
                if (Parameter?.NewsIndex < ListNews.Count)
                {
                    IndexCurrentNews = Parameter.NewsIndex ?? 0;
                }

                // An empty result is reported as the error state, the same as a failed fetch.
                if (ListNews != null && ListNews.Any())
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
            catch (System.Exception ex)
            {
                // On failure the previous ListNews and index are kept; only the popup and the
                // flags report the error.
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
                IsDataAvailable = false;
                IsDataError = true;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Moves the index only if the matching Can property allows the step, then clamps it to the
        /// range 0 to Count-1. Example: at index 1 of 3, a step of +1 gives 2, after which
        /// CanGoNext is false and a further +1 does nothing.
        /// </summary>
        private void ChangePage(int numberOfPage)
        {
            if ((numberOfPage > 0 && CanGoNext) || (numberOfPage < 0 && CanGoPrevious))
            {
                IndexCurrentNews += numberOfPage;
                if (IndexCurrentNews < 0)
                {
                    IndexCurrentNews = 0;
                }

                if (IndexCurrentNews >= ListNews.Count())
                {
                    IndexCurrentNews = ListNews.Count() - 1;
                }
            }
        }
    }
}
