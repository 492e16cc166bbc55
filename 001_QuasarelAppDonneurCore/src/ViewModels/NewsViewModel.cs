/*
 * Grid-style news list that loads every item from the news service after navigation and on
 * refresh, and opens the detail pager at the tapped item. LoadNews replaces ListOfNews, raises the
 * UpdateListNews interaction, then sets the available or error flags. GoToNews turns the tapped
 * item into its position in ListOfNews and passes only that index, since the detail view model
 * fetches the list again itself.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class NewsViewModel : ViewModelBase
    {
        private readonly INewsService _newsService;
        private readonly IPopupService _popupService;
        private ObservableCollection<News> _listOfNews;
        private bool _isDataAvailable;
        private bool _isDataError;
        /// <summary>
        /// Starts at 0 and changes only through the LimitOfItems setter.
        /// </summary>
        private int _limitOfItems = 0;
        /// <summary>
        /// Public field backing NumberOfColumns, defaulting to two columns; writing the field
        /// directly skips the change notification that the property sends.
        /// </summary>
        public int _numberOfColumns = 2;

        public NewsViewModel(INavigationService navigationService, INewsService newsService, IPopupService popupService
            , ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _newsService = newsService;
            _popupService = popupService;
        }

        public ObservableCollection<News> ListOfNews
        {
            get => _listOfNews;
            set => SetProperty(ref _listOfNews, value);
        }

        public int LimitOfItems
        {
            get => _limitOfItems;
            set => SetProperty(ref _limitOfItems, value);
        }

        public int NumberOfColumns
        {
            get => _numberOfColumns;
            set => SetProperty(ref _numberOfColumns, value);
        }

        public override bool IsBackVisible => false;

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

        #region "Commands"

        public ICommand RefreshCommand => new Command(async () => await LoadNews());
        /// <summary>
        /// The bound item arrives as an untyped command parameter and is handed unchanged to
        /// GoToNews, which does the type check.
        /// </summary>
        public ICommand NewsClickedCommand => new Command(async news => await GoToNews(news));
        #endregion

        #region "Properties"

        /// <summary>
        /// Optional hook set from outside. LoadNews raises it after each fetch once the collection
        /// is replaced, even when the result is empty, and skips it while it is null.
        /// </summary>
        public IInteraction UpdateListNews { get; set; }

        #endregion

        public override string Title => string.Empty;

        #region Configuration and Init

        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadNews();
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
           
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
                ListOfNews = new ObservableCollection<News>(await _newsService.GetNews());
                UpdateListNews?.Raise();

                if (ListOfNews != null && ListOfNews.Any())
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

        private async Task GoToNews(object newsObject)
        {
            News news = null;
            var index = 0;
            // A null value, a value that is not a News, or an item missing from the current list
            // falls back to index 0, so the detail screen opens on the first item.
            if (newsObject != null && (news = newsObject as News) != null && ListOfNews.Contains(news))
            {
                index = ListOfNews.IndexOf(news);
            }
            var param = new NewsDetailsViewModelParameter
            {
                NewsIndex = index
            };
            // Only the index is passed; the detail screen reloads the list and applies the index
            // only when it is below that list's count, so a list that changed in between can show
            // a different item.
            await NavigationService.NavigateToInsideParentAsync<NewsDetailsViewModel, NewsDetailsViewModelParameter>(param);
        }
    }
}
