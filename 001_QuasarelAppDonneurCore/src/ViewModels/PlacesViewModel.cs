using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// Details of the place selected on the map (PlacesView): its opening hours, its collect dates,
    /// its donation types, booking, sharing and adding to the favourites. Built by MapViewModel,
    /// which sets DetailPlaceGroup and MapFilter before calling LoadDetailsPlace.
    /// </summary>
    public class PlacesViewModel : NotifyPropertyChangedBase
    {
        private readonly ILog _logService;
        private readonly INavigationService _navigationService;
        private readonly IProfileService _profileService;
        private readonly IPlaceService _placeService;
        private readonly IShareService _shareService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IPopupService _popupService;
        private PlacesGroup _detailPlaceGroup;
        private ObservableCollection<PlaceCollectDateTime> _placeCollectDateTimeList;
        private PlaceCollectDateTime _selectedPlaceCollectDateTime;
        private IEnumerable<DaySchedule> _weeklySchedule;
        private bool _isFavoritePlace;
        private bool _isBusy;

        public PlacesViewModel(ILog logService,
                               INavigationService navigationService,
                               IProfileService profileService,
                               IPlaceService placeService,
                               IShareService shareService,
                               ICalendarConnectorService calendarConnectorService,
                               IAnalyticsService analyticsService,
                               IPopupService popupService)
        {
            _logService = logService;
            _navigationService = navigationService;
            _profileService = profileService;
            _placeService = placeService;
            _shareService = shareService;
            _analyticsService = analyticsService;
            _popupService = popupService;
        }

        /// <summary>
        /// The map's current filter: its dates bound the collects and hours that are read.
        /// </summary>
        public Filter MapFilter { get; set; }

        public PlacesGroup DetailPlaceGroup
        {
            get => _detailPlaceGroup;
            set
            {
                if (SetProperty(ref _detailPlaceGroup, value))
                {
                    PlaceCollectDateTimeList = null;
                    WeeklySchedule = null;
                    NotifyPropertyChanged(nameof(DetailPlace));
                    UpdateIsFavoritePlace();
                }
            }
        }

        /// <summary>
        /// The place shown: the first of the selected group.
        /// </summary>
        public Place DetailPlace => _detailPlaceGroup?.PlacesList.FirstOrDefault();

        /// <summary>
        /// Collect dates of the group's places.
        /// </summary>
        public ObservableCollection<PlaceCollectDateTime> PlaceCollectDateTimeList
        {
            get => _placeCollectDateTimeList;
            set => SetProperty(ref _placeCollectDateTimeList, value);
        }

        /// <summary>
        /// The collect date chosen in the list; with a single date it is chosen at once.
        /// </summary>
        public PlaceCollectDateTime SelectedPlaceCollectDateTime
        {
            get => _selectedPlaceCollectDateTime;
            set
            {
                if (SetProperty(ref _selectedPlaceCollectDateTime, value))
                {
                    NotifyPropertyChanged(nameof(IsDetailPlaceSelected));
                }
            }
        }

        public bool IsDetailPlaceSelected => _selectedPlaceCollectDateTime != null;

        /// <summary>
        /// Opening hours of a fixed site, one entry a day.
        /// </summary>
        public IEnumerable<DaySchedule> WeeklySchedule
        {
            get => _weeklySchedule;
            set => SetProperty(ref _weeklySchedule, value);
        }

        public bool IsFavoritePlace
        {
            get => _isFavoritePlace;
            set
            {
                if (SetProperty(ref _isFavoritePlace, value))
                {
                    NotifyPropertyChanged(nameof(CanAddFavoritePlace));
                }
            }
        }

        /// <summary>
        /// Favourites belong to the signed-in donor.
        /// </summary>
        public bool CanAddFavoritePlace => _profileService.IsConnected && !_isFavoritePlace;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Opens the calendar for the place or collect date given, or else for the chosen collect
        /// date or the shown place.
        /// </summary>
        public ICommand AppointmentCommand => new Command<object>(async item => await GoToCalendar(item));

        public ICommand ShareCommand => new Command(async () =>
        {
            _analyticsService.LogEvent("Clic carte partager");
            await _shareService.SharePlace(DetailPlace);
        });

        public ICommand AddFavoritePlaceCommand => new Command(async () => await AddFavoritePlace());

        public async Task LoadDetailsPlace()
        {
            var group = _detailPlaceGroup;
            IsBusy = true;
            SelectedPlaceCollectDateTime = null;
            try
            {
                var collects = new List<PlaceCollectDateTime>();
                foreach (var place in group.PlacesList)
                {
                    foreach (var collect in await _placeService.GetCollectsByPlaceId(MapFilter, place) ?? Enumerable.Empty<PlaceCollectDateTime>())
                    {
                        collect.Place = place;
                        collects.Add(collect);
                    }
                }
                var weeklySchedule = DetailPlace.IsFixed ? await _placeService.GetWeeklyScheduleByPlaceId(MapFilter, DetailPlace) : null;

                // Another place may have been selected meanwhile.
                if (group == _detailPlaceGroup)
                {
                    WeeklySchedule = weeklySchedule;
                    PlaceCollectDateTimeList = new ObservableCollection<PlaceCollectDateTime>(collects);
                    if (PlaceCollectDateTimeList.Count == 1)
                    {
                        SelectedPlaceCollectDateTime = PlaceCollectDateTimeList[0];
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Log(LogLevel.Error, null, ex);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Reads the place's state from the donor's favourites (called again when the map shows).
        /// </summary>
        public void UpdateIsFavoritePlace()
        {
            var place = DetailPlace;
            IsFavoritePlace = place != null
                && (_profileService.Profile?.FavoritesPlaces?.Any(f => f.GroupCode == place.GroupCode && f.LpCode == place.LpCode) ?? false);
            NotifyPropertyChanged(nameof(CanAddFavoritePlace));
        }

        private async Task GoToCalendar(object item)
        {
            _analyticsService.LogEvent("Clic carte prendre rdv");
            var parameter = new CalendarViewModelParameter { Action = CalendarViewModelParameter.RdvAction.NewRdv };
            var collect = item as PlaceCollectDateTime ?? (item == null ? SelectedPlaceCollectDateTime : null);
            if (collect != null)
            {
                parameter.IdCollecte = (int)collect.Id;
            }
            else
            {
                var place = item as Place ?? DetailPlace;
                parameter.Place = place;
                parameter.RegionCode = place.RegionCode;
                parameter.GroupCode = place.GroupCode;
                parameter.LpCode = place.LpCode;
            }
            await _navigationService.NavigateToInsideParentAsync<CalendarViewModel, CalendarViewModelParameter>(parameter);
        }

        private async Task AddFavoritePlace()
        {
            var place = DetailPlace;
            _analyticsService.LogEvent("Clic carte favori");
            try
            {
                await _profileService.AddFavoritePlace(place.GroupCode, place.LpCode);
                // Reloads the donor's favourites, which the map reads again when it shows.
                await _profileService.GetFavoritePlacesAsync();
                UpdateIsFavoritePlace();
            }
            catch (Exception ex)
            {
                _logService.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, Labels.OK);
            }
        }
    }
}
