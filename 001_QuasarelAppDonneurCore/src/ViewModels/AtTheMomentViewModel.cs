/*
 * Drives the news screen. After navigation it loads the news list from the news service and sets
 * two flags that tell the view whether to show the list or an error state. Its commands log an
 * analytics event and then either switch the app's tabbed page or open the news detail page at the
 * position of the tapped item. The first load and the refresh command both use LoadNews, and
 * IsBusy is set for the duration of each load.
 */
using Quasarel.AppDonneur.Core.Enums;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AtTheMomentViewModel : QuasarelViewModelBase
    {
        #region Fields    

        private readonly INewsService _newsService;

        private ICommand _goToMapCommand;

        private ICommand _refreshCommand;

        private ICommand _goToCanGiveCommand;

        /// <summary>
        /// LoadNews sets IsDataAvailable and IsDataError together, and after any completed load one
        /// is true and the other false.
        /// </summary>
        private bool _isDataAvailable;

        private bool _isDataError;

        private ObservableCollection<News> _listOfNews;

        #endregion

        public AtTheMomentViewModel(INavigationService navigationService,
                                    INewsService newsService, ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _newsService = newsService;
        }

        public override string AnalyticsViewName => "Actualités";

        #region Properties

        public ObservableCollection<News> ListOfNews
        {
            get
            { return _listOfNews; }
            set
            {
                SetProperty(ref _listOfNews, value);
            }
        }

        #endregion

        #region Properties    
        public override string Title => string.Empty;

        public bool IsDataAvailable
        {
            get
            {
                return _isDataAvailable;
            }
            set
            {
                SetProperty(ref _isDataAvailable, value);
            }
        }

        public bool IsDataError
        {
            get
            {
                return _isDataError;
            }
            set
            {
                SetProperty(ref _isDataError, value);
            }
        }
        #endregion

        #region Commands
        public ICommand GoToMapCommand
        {
            get
            {
                // After the analytics event is logged, the tab switch goes through the application
                // object cast to App rather than through NavigationService.
                return _goToMapCommand ?? (_goToMapCommand =
                  new Command(async () =>
                  {
                      this.AnalyticsService.LogEvent("Action en ce moment",
                      new Dictionary<string, string>()
                      {
                            { "Action", "Carte"},
                      });
                      await ((App)Application.Current).NavigateIntoTabbedPage(TabbedPageItems.Map);
                  }));
            }
        }

        public ICommand GoToCanGiveCommand
        {
            get
            {
                return _goToCanGiveCommand ?? (_goToCanGiveCommand =
                  new Command(async () =>
                  {
                      this.AnalyticsService.LogEvent("Action en ce moment",
                      new Dictionary<string, string>()
                      {
                            { "Action", "Questionnaire"},
                      });
                      await ((App)Application.Current).NavigateIntoTabbedPage(1);
                  }));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand =
                  new Command(async () => await LoadNews()));
            }
        }

        /// <summary>
        /// NewsClickedCommand and MoreNewsCommand build a new command on every read, unlike the
        /// cached commands above. Both end in GoToNews, and MoreNewsCommand passes null.
        /// </summary>
        public ICommand NewsClickedCommand
        {
            get
            {
                return new Command<object>(async (news) => await GoToNews(news));
            }
        }

        public ICommand MoreNewsCommand
        {
            get
            {
                return new Command(async () => await GoToNews(null));
            }
        }
        #endregion

        #region Override methods
        /// <summary>
        /// Loading starts after navigation, so the page is shown first and fills in when the
        /// service responds.
        /// </summary>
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

        #region Private methods

        /// <summary>
        /// An empty result and a failure lead to the same error state. An empty list from the
        /// service sets IsDataError. A null result makes the ObservableCollection constructor throw
        /// ArgumentNullException, which the catch logs and handles, leaving the previous list in
        /// place. The finally block clears IsBusy on every path.
        /// </summary>
        private async Task LoadNews()
        {
            IsBusy = true;
            try
            {
                ListOfNews = new ObservableCollection<News>(await _newsService.GetNews());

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
            catch (Exception e)
            {
                Logger.Error(e);
                IsDataAvailable = false;
                IsDataError = true;
            }
            finally
            {
                IsBusy = false;
            }


        }

        /// <summary>
        /// Finds the tapped item's position in the current list. Tapping the third news item gives
        /// index 2. A null argument from MoreNewsCommand, a non-News object or an item no longer in
        /// the list gives index 0. The detail page receives only this index, not the item itself.
        /// </summary>
        private async Task GoToNews(object newsObject)
        {
            News news = newsObject as News;
            int index = 0;

            if (newsObject != null && (news != null && this.ListOfNews.Contains(news)))
            {
                index = this.ListOfNews.IndexOf(news);
            }

            this.AnalyticsService.LogEvent("Action en ce moment",
            new Dictionary<string, string>()
                {
                    { "Action", "Détail actualité"},
                });

            var param = new NewsDetailsViewModelParameter()
            {
                NewsIndex = index,
            };

            await NavigationService.NavigateToInsideParentAsync<NewsDetailsViewModel, NewsDetailsViewModelParameter>(param);
        }
        #endregion
    }
}
