/*
 * Runs a map screen of places grouped as PlacesGroup. Zones reported by the view are debounced by
 * a timer, then searched through the place service. The results, with any locked places in front,
 * replace AllPlacesList. Each replacement of AllPlacesList, or change to Filter through its
 * setter, rebuilds FilteredPlacesList, whose count feeds the results label. Text search turns
 * autocomplete suggestions into a MapSpan, which the view receives through interactions, and
 * selecting a place hands it to a child PlacesViewModel for details. The user position comes from
 * the location service and is cached under one key, with a fallback.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using Xamarin.Essentials;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Xamarin.Forms.Maps;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Entities;
using Location = Xamarin.Essentials.Location;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class MapViewModel : QuasarelViewModelBase<MapViewModelParameter>
    {
        /// <summary>
        /// Fallback user position and the cache fetch default; UpdateLocationFromCacheAsync also
        /// uses it in place of a cached position of exactly (0,0).
        /// </summary>
        public static readonly Location DEFAULT_POSTION = new Location(46.5, 2.6); // Position par défaut en France
        /// <summary>
        /// Limit passed to SearchInSquare only; places from MapLockedPlacesList are added on top of
        /// the search results, so the list can hold more entries than this.
        /// </summary>
        const int MAX_COLLECT_POINTS_ON_MAP = 30;
        /// <summary>
        /// Debounce interval: each RequestSearchInZone restarts the timer, so a search runs only
        /// after zone requests stop arriving for 250 ms.
        /// </summary>
        const double SEARCH_INTERVAL_MS = 250;
        /// <summary>
        /// Single cache key shared by SaveLocationAsync, which writes it, and
        /// UpdateLocationFromCacheAsync, which reads it.
        /// </summary>
        const string _mapPositionKey = "mapLocation";

        #region events

        /// <summary>
        /// Invoked on the main thread at the end of each UpdateAllList that was not superseded,
        /// with a null sender and false, whether or not places were found.
        /// </summary>
        public event EventHandler<bool> UpdateList;

        #endregion events

        #region interactions

        /// <summary>
        /// The view supplies these handlers; raising them is how this class asks the map to center,
        /// move, search its zone or change panels.
        /// </summary>
        public IInteraction CenterOnUserPositionRequest { get; set; }
        public IInteraction ZoneSearchRequest { get; set; }
        public IInteraction<Position> CenterOnPositionRequest { get; set; }
        public IInteraction<MapSpan> MoveToMapSpanRequest { get; set; }

        public IInteraction LowerDetailsPlacePanel { get; set; }
        public IInteraction<bool> IsAutoCompleteVisibleChanged { get; set; }
        public IInteraction PlaceUnselectedInteraction { get; set; }
        public IInteraction<MapSpan> AutoCompleteSuggestionSelectedInteraction { get; set; }

        #endregion interactions

        #region private fields

        private readonly ICacheService _cacheService;
        private readonly IPopupService _popupService;
        private readonly IShareService _shareService;
        private readonly IProfileService _profileService;
        private readonly IMonRDVService _monRDVService;
        private readonly IDataValidatorService _dataValidatorService;
        private readonly IPlaceService _placeService;
        private readonly IIgnLook4Service _ignLook4Service;
        private readonly ICalendarConnectorService _calendarConnectorService;
        private readonly ILocationService _locationService;
        private Filter _filter = Filter.Default;
        private PlacesGroup _selectedPlace;
        private ObservableCollection<PlacesGroup> _filteredPlacesList;
        private ObservableCollection<PlacesGroup> _allPlacesList = new ObservableCollection<PlacesGroup>();
        private ObservableCollection<GeoCodingSuggestion> _autoCompleteSuggestions;
        private ICommand _goToFilter;
        private PlacesViewModel _placesViewModel;
        private System.Timers.Timer _requestUpdatePlaceListTimer = new System.Timers.Timer();
        private Zone _lastZoneSearch = null;
        /// <summary>
        /// Zone of the most recent SearchInZone; UpdateAllList compares its own zone against it to
        /// drop results of a search that a newer one has replaced.
        /// </summary>
        private Zone _zoneSearch = null;
        /// <summary>
        /// Zone waiting for the debounce timer; each RequestSearchInZone overwrites it, so only the
        /// last requested zone is searched.
        /// </summary>
        private Zone _zoneSearchTimer = null;
        private bool _isLoadingAutoComplete;
        private string _textSearch;
        private string _mapMessage;
        private bool _isAutoCompleteVisible;
        private bool _isAutoCompleteNoResultVisible;
        private double _mapHeight;
        private double _mapWidth;

        #endregion private fields
        #region public properties

        public Location UserPosition { get; set; } = DEFAULT_POSTION;
        /// <summary>
        /// Places pinned by InitializeFromIdPlace; UpdateAllList copies them to the front of every
        /// result, and their IsMapLocked flag makes ApplyFilter keep them.
        /// </summary>
        public List<PlacesGroup> MapLockedPlacesList { get; set; } = new List<PlacesGroup>();

        #endregion

        #region constructor

        public MapViewModel(INavigationService navigationService,
                            ICacheService cacheService,
                            IPopupService popupService,
                            IShareService shareService,
                            IProfileService profileService,
                            IMonRDVService monRDVService,
                            IDataValidatorService dataValidatorService,
                            IPlaceService placeService,
                            IIgnLook4Service ignLook4Service,
                            ILog logService,
                            ILogProvider logProvider,
                            ICalendarConnectorService calendarConnectorService,
                            ILocationService locationService) : base(logProvider, navigationService)
        {
            _cacheService = cacheService;
            _popupService = popupService;
            _shareService = shareService;
            _profileService = profileService;
            _monRDVService = monRDVService;
            _dataValidatorService = dataValidatorService;
            _placeService = placeService;
            _ignLook4Service = ignLook4Service;
            _calendarConnectorService = calendarConnectorService;
            _locationService = locationService;

            // AutoReset keeps its default of true, so the timer would fire on every interval;
            // SearchInZone stops it first, which turns each start into a single search.
            _requestUpdatePlaceListTimer.Interval = SEARCH_INTERVAL_MS;
            _requestUpdatePlaceListTimer.Elapsed += RequestUpdatePlaceList_Elapsed;

            // The child shares the injected services and the base AnalyticsService; the
            // SelectedPlace setter later gives it the chosen group and the current filter.
            PlacesViewModel = new PlacesViewModel(logService,
                                                  navigationService,
                                                  profileService,
                                                  placeService,
                                                  shareService,
                                                  calendarConnectorService,
                                                  AnalyticsService,
                                                  popupService);

        }

        #endregion

        #region ViewModelBase implementation

        public override string AnalyticsViewName => "Carte";
        public MapSpan CurrentMapSpan { get; set; }

        /// <summary>
        /// Picks the singular label for a count of 0 or 1 and the plural one otherwise, e.g. 1
        /// gives MapResultNumber and 3 gives MapResultsNumber; with a null list the comparison is
        /// false, so the plural label is used.
        /// </summary>
        public string ResultsNumberString => string.Format(FilteredPlacesList?.Count <= 1 ? Labels.MapResultNumber : Labels.MapResultsNumber, FilteredPlacesList?.Count);

        public ObservableCollection<PlacesGroup> FilteredPlacesList
        {
            get => _filteredPlacesList;
            set
            {
                // FilteredPlaceListCollectionChanged is passed so that in-place edits, such as
                // ApplyFilter's Android path, also refresh ResultsNumberString; the notification
                // below covers only replacement of the whole collection.
                if (SetINotifyCollectionChangedProperty(ref _filteredPlacesList, value, FilteredPlaceListCollectionChanged))
                {
                    NotifyPropertyChanged(nameof(ResultsNumberString));
                }
            }
        }

        public ObservableCollection<PlacesGroup> AllPlacesList
        {
            get => _allPlacesList;
            set
            {
                // The old collection is captured before SetProperty overwrites the field, so its
                // handler can be detached and a discarded list can no longer trigger ApplyFilter.
                var oldValue = _allPlacesList;
                if (SetProperty(ref _allPlacesList, value))
                {
                    if (oldValue != null)
                    {
                        oldValue.CollectionChanged -= AllPlacesList_CollectionChanged;
                    }
                    // Filters the new list once; later in-place changes to it reach ApplyFilter
                    // through the handler attached next.
                    ApplyFilter();
                    _allPlacesList.CollectionChanged += AllPlacesList_CollectionChanged;
                }
            }
        }

        public Filter Filter
        {
            get => _filter;
            set
            {
                if (SetProperty(ref _filter, value))
                {
                    ApplyFilter();
                }
            }
        }

        public PlacesGroup SelectedPlace
        {
            get => _selectedPlace;
            private set
            {
                if (SetProperty(ref _selectedPlace, value))
                {
                    NotifyPropertyChanged(nameof(HasSelectedPlace));
                    NotifyPropertyChanged(nameof(IsListOfPlaceVisible));
                    NotifyPropertyChanged(nameof(IsDetailsPlaceVisible));

                    // The child is told on every change, including a change to null, so its detail
                    // view follows the selection.
                    PlacesViewModel.DetailPlaceGroup = value;
                    PlacesViewModel.MapFilter = Filter;

                    // Raised only when the selection is cleared, not when it switches from one
                    // place to another.
                    if (_selectedPlace == null)
                    {
                        PlaceUnselectedInteraction?.Raise();
                    }
                }
            }
        }

        public bool HasSelectedPlace => _selectedPlace != null;

        public string TextSearch
        {
            get
            {
                return _textSearch;
            }
            set
            {
                if (SetProperty(ref _textSearch, value))
                {
                    // A non-empty text opens the suggestions; an empty text does not hide them.
                    if (!string.IsNullOrEmpty(_textSearch)
                     && !IsAutoCompleteVisible)
                    {
                        IsAutoCompleteVisible = true;
                    }

                    // Suggestions load on a pool thread without being awaited, so each keystroke
                    // starts its own load, and whichever load finishes last sets
                    // AutoCompleteSuggestions.
                    Task.Run(async () => await LoadAutoCompleteSuggestions());
                }
            }
        }

        public bool HasTextSearch
        {
            get
            {
                // Needs at least two characters, e.g. "a" gives false and "ab" gives true; below
                // that, LoadAutoCompleteSuggestions sets the suggestions to null.
                return !string.IsNullOrEmpty(_textSearch) && _textSearch.Length >= 2;
            }
        }

        public string MapMessage
        {
            get
            {
                return _mapMessage;
            }
            set
            {
                // Compared by hand instead of with SetProperty so that IsMapMessageVisible, which
                // derives from the text, is notified as well.
                if (value != _mapMessage)
                {
                    _mapMessage = value;
                    NotifyPropertyChanged(nameof(MapMessage));
                    NotifyPropertyChanged(nameof(IsMapMessageVisible));
                }
            }
        }

        public bool IsMapMessageVisible
        {
            get
            {
                return !string.IsNullOrEmpty(_mapMessage);
            }
        }

        public bool CheckPosition { get; set; }

        public PlacesViewModel PlacesViewModel
        {
            get => _placesViewModel;
            set => SetProperty(ref _placesViewModel, value);
        }

        public bool IsListOfPlaceVisible => !HasSelectedPlace;

        public bool IsDetailsPlaceVisible => HasSelectedPlace;

        public ObservableCollection<GeoCodingSuggestion> AutoCompleteSuggestions
        {
            get => _autoCompleteSuggestions;
            set => SetProperty(ref _autoCompleteSuggestions, value);
        }

        public bool IsLoadingAutoComplete
        {
            get => _isLoadingAutoComplete;
            set => SetProperty(ref _isLoadingAutoComplete, value);
        }

        public bool IsAutoCompleteVisible
        {
            get => _isAutoCompleteVisible;
            set
            {
                if (SetProperty(ref _isAutoCompleteVisible, value))
                {
                    // IsBackVisible mirrors this flag, so it has to be re-notified with it.
                    NotifyPropertyChanged(nameof(IsBackVisible));
                    IsAutoCompleteVisibleChanged?.Raise(_isAutoCompleteVisible);
                }
            }
        }

        public bool IsAutoCompleteNoResultVisible
        {
            get => _isAutoCompleteNoResultVisible;
            set => SetProperty(ref _isAutoCompleteNoResultVisible, value);
        }

        public double MapHeight
        {
            get => _mapHeight;
            set => SetProperty(ref _mapHeight, value);
        }

        public double MapWidth
        {
            get => _mapWidth;
            set => SetProperty(ref _mapWidth, value);
        }

        public override string Title => string.Empty;

        /// <summary>
        /// The back button shows only while the suggestions are open, which is also the first case
        /// BackButtonClicked handles.
        /// </summary>
        public override bool IsBackVisible => IsAutoCompleteVisible;

        public ICommand OpenFilter
        {
            get
            {
                // Built once and cached; the popup hands the chosen filter to CallBackFilter.
                return _goToFilter ?? (_goToFilter = new Command(() =>
                {
                    AnalyticsService.LogEvent("Clic carte filtres");
                    _popupService.ShowFilterPopup(Filter, Labels.Apply, CallBackFilter);
                }));
            }
        }

        /// <summary>
        /// These getters build a new Command on each read.
        /// </summary>
        public ICommand ClosePlaceCommand => new Command(() => BackButtonClicked());
        public ICommand AutoCompleteSuggestionTappedCommand => new Command(async (obj) => await SelectAutoCompleteSuggestion(obj as GeoCodingSuggestion));

        public ICommand SearchCommand => new Command(async () => await SearchTextAsync());


        public ICommand CenterMapOnUserCommand => new Command(() =>
        {
            // The permission request is started without being awaited, so the centering request
            // below is raised right away.
            _locationService.RequestLocationPermissionIfNecessaryAsync();
            if (IsAutoCompleteVisible)
            {
                IsAutoCompleteVisible = false;
            }
            // Clearing the text goes through the setter, whose suggestion load then sets
            // AutoCompleteSuggestions to null because HasTextSearch is false.
            TextSearch = string.Empty;

            CenterOnUserPositionRequest?.Raise();
        });

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            IsBusy = true;

            // Created before any branch, so ApplyFilter's Android path always has a collection to
            // edit in place.
            FilteredPlacesList = new ObservableCollection<PlacesGroup>();

            // On iOS, initialization waits two seconds before any map request is raised.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await Task.Delay(2000);
            }

            // Precedence: a place id first, then a search text, and only then the user position.
            if (Parameter?.IdPlace != null)
            {
                await InitializeFromIdPlace(Parameter.IdPlace.Value);
            }
            else if (!string.IsNullOrEmpty(Parameter?.Search))
            {
                await InitializeFromSearchTextParameter(Parameter.Search);
            }
            else
            {
                // Without permission, the view is asked to search the zone it already shows
                // instead of centering.
                if (await _locationService.RequestLocationPermissionIfNecessaryAsync())
                {
                    await UpdateUserPosition();
                    CenterOnUserPositionRequest?.Raise();
                }
                else
                {
                    ZoneSearchRequest?.Raise();
                }
            }

            IsBusy = false;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // Runs each time the view appears, not only after the first navigation, so the child's
            // favorite state is refreshed on return.
            PlacesViewModel?.UpdateIsFavoritePlace();
        }

        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            // The back key is consumed when BackButtonClicked unwinds one step; otherwise base
            // navigation handles it.
            if (BackButtonClicked())
            {
                return true;
            }

            return base.OnBackKeyPressed(source, parameter);
        }

        #endregion

        #region public methods

        public void RequestSearchInZone(Zone zone)
        {
            _zoneSearchTimer = zone;

            _requestUpdatePlaceListTimer.Stop();
            _requestUpdatePlaceListTimer.Start();
        }

        public void CancelRequestSearchInZone()
        {
            _requestUpdatePlaceListTimer.Stop();
        }

        public async Task SearchInZone(Zone zone)
        {
            // Stopping the pending timer keeps a direct search from being followed by a timer
            // search for an older zone.
            _requestUpdatePlaceListTimer.Stop();
            _zoneSearch = zone;
            await UpdateAllList(_zoneSearch);
            _lastZoneSearch = _zoneSearch;
        }

        public async Task SetSelectedPlace(PlacesGroup place)
        {


            // The selection is set first, so the child already holds DetailPlaceGroup when its
            // details load; a null place only clears the selection.
            SelectedPlace = place;

            if (place != null)
            {
                await PlacesViewModel.LoadDetailsPlace();
            }
        }

        public async Task LoadAutoCompleteSuggestions()
        {
            // The no-result flag is reset here and set only by SearchTextAsync.
            IsLoadingAutoComplete = true;
            IsAutoCompleteNoResultVisible = false;

            if (HasTextSearch)
            {
                List<GeoCodingSuggestion> allSuggestions = new List<GeoCodingSuggestion>();
                try
                {
                    // Suggestions are requested around the current user position.
                    allSuggestions.AddRange(await _placeService.SuggestAutoComplete(_textSearch, UserPosition.ToPoint()));

                    // Keeps the first suggestion for each label, in order of first appearance,
                    // e.g. labels A, B, A give A, B.
                    allSuggestions = allSuggestions
                                         .GroupBy(x => x.Label)
                                         .Select(x => x.First())
                                         .ToList();
                }
                catch (Exception ex)
                {
                    // On failure the list stays empty, so an empty collection is shown rather than
                    // null.
                    Logger.Log(LogLevel.Error, null, ex);
                }

                AutoCompleteSuggestions = new ObservableCollection<GeoCodingSuggestion>(allSuggestions);
            }
            else
            {
                AutoCompleteSuggestions = null;
            }

            IsLoadingAutoComplete = false;
        }

        public async Task UpdateUserPosition()
        {
            // Without permission nothing changes, and UserPosition keeps its last value.
            if (await _locationService.IsLocationPermitted())
            {
                var position = await _locationService.GetLastKnownLocationAsync();

                if (position != null)
                {
                    UserPosition = position;
                    // Each fresh fix is cached, so a later call without a fix can reuse it through
                    // UpdateLocationFromCacheAsync.
                    await SaveLocationAsync();
                }
                else
                {
                    await UpdateLocationFromCacheAsync();
                }
            }
        }

        public async Task<MapSpan> GetUserPositionMapSquare()
        {
            await UpdateUserPosition();

            // Until the view reports a positive size, a 100 by 100 square is requested instead.
            if (MapHeight > 0d && MapWidth > 0d)
            {
                return await _placeService.GetMapSquare(new Position(UserPosition.Latitude, UserPosition.Longitude), MapHeight, MapWidth);
            }
            else
            {
                return await _placeService.GetMapSquare(new Position(UserPosition.Latitude, UserPosition.Longitude), 100, 100);
            }
        }

        public Task SaveLocationAsync()
        {
            return _cacheService.AddOrUpdateAsync(_mapPositionKey, UserPosition);
        }

        public async Task UpdateLocationFromCacheAsync()
        {
            // When nothing is cached, GetOrFetchAsync is given DEFAULT_POSTION as the value to
            // use.
            var location = await _cacheService.GetOrFetchAsync(_mapPositionKey, () => Task.FromResult(DEFAULT_POSTION));

            if (location.Latitude == 0 && location.Longitude == 0)
            {
                UserPosition = DEFAULT_POSTION;
            }
            else
            {
                UserPosition = location;
            }
        }

        public async Task<bool> IsLocationPermmissionGranted()
        {
            return await _locationService.IsLocationPermitted();
        }

        #endregion
        #region private methods

        private async Task UpdateAllList(Zone zone)
        {
            // A copy, so adding search results never changes MapLockedPlacesList itself; the
            // locked places come first.
            var allPlaceGroups = new List<PlacesGroup>(MapLockedPlacesList);

            try
            {
                allPlaceGroups.AddRange(await _placeService.SearchInSquare(_filter, new SearchArea(zone), UserPosition.ToPoint(), limit: MAX_COLLECT_POINTS_ON_MAP));
                // A newer search started while this one awaited: the newer zone's places win.
                if (zone != _zoneSearch)
                {
                    return;
                }
                // The list is replaced rather than edited, so the AllPlacesList setter moves the
                // handler and reapplies the filter.
                AllPlacesList = new ObservableCollection<PlacesGroup>(allPlaceGroups);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);
            }

            // Also runs after a failed search, in which case the message reflects the previous
            // list; a superseded search returned earlier and skips this.
            if (AllPlacesList == null || !AllPlacesList.Any())
            {
                MapMessage = Labels.NoResult;
            }
            else
            {
                MapMessage = null;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateList?.Invoke(null, false);
            });
        }

        private void RequestUpdatePlaceList_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The timer fires on a pool thread; the search and the bound lists it edits run on the
            // main thread.
            Device.BeginInvokeOnMainThread(async () => await SearchInZone(_zoneSearchTimer));
        }

        async void CallBackFilter(Filter filter)
        {
            // The field is written directly, bypassing the Filter setter, so the shown list is not
            // refiltered here; _filter takes effect on the next SearchInSquare and ApplyFilter.
            _filter = filter;

            // Centers on the current map span when there is one, otherwise on the user position,
            // and passes the donation flags of the new filter.
            var mapSpan = await _placeService.GetMapSquare(new Position(CurrentMapSpan?.Center.Latitude ?? UserPosition.Latitude,
                                                                        CurrentMapSpan?.Center.Longitude ?? UserPosition.Longitude),
                                                           MapHeight,
                                                           MapWidth,
                                                           giveBlood: _filter.GiveBlood,
                                                           givePlasma: _filter.GivePlasma,
                                                           givePlatelet: _filter.GivePlatelet);
            MoveToMapSpanRequest.Raise(mapSpan);
        }

        private void ApplyFilter()
        {
            if (AllPlacesList != null)
            {
                // Locked places always pass; any other place passes when it offers at least one
                // donation type the filter has on, e.g. a plasma-only place passes with GivePlasma
                // on and is dropped when only GiveBlood is on.
                var filteredPlaces = AllPlacesList
                                        .Where(p => p.IsMapLocked
                                        || (p.GiveBlood && _filter.GiveBlood)
                                        || (p.GivePlasma && _filter.GivePlasma)
                                        || (p.GivePlatelet && _filter.GivePlatelet))
                                        .ToList();

                // On Android the existing collection is edited in place, matched by GroupingKey;
                // other platforms replace the whole collection.
                if (Device.RuntimePlatform == Device.Android)
                {

                    // Walks backwards, so RemoveAt never shifts entries that have not been checked
                    // yet.
                    for (var i = FilteredPlacesList.Count - 1; i >= 0; i--)
                    {
                        var place = FilteredPlacesList[i];

                        // Matching by GroupingKey keeps an existing entry's instance even when the
                        // new search returned a different object for the same key.
                        if (!filteredPlaces.Any(p => p?.GroupingKey == place.GroupingKey))
                        {
                            FilteredPlacesList.RemoveAt(i);
                        }
                    }

                    foreach (var place in filteredPlaces)
                    {
                        if (!FilteredPlacesList.Any(p => p?.GroupingKey == place.GroupingKey))
                        {
                            FilteredPlacesList.Add(place);
                        }
                    }
                }
                else
                {
                    FilteredPlacesList = new ObservableCollection<PlacesGroup>(filteredPlaces);
                }
            }
        }

        private void AllPlacesList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ApplyFilter();
        }

        private async Task InitializeFromIdPlace(int idPlace)
        {
            // Fetched with the current filter and locked, so later zone searches and filters keep
            // it on the map.
            var place = await _placeService.GetPlaceById(Filter, idPlace);
            var placeGroup = new PlacesGroup(place);

            placeGroup.IsMapLocked = true;

            MapLockedPlacesList.Add(placeGroup);

            CenterOnPositionRequest?.Raise(placeGroup.GetPosition());
        }

        private async Task InitializeFromSearchTextParameter(string searchText)
        {
            // Setting the text opens the suggestions and starts a background load, while the span
            // below comes from a separate direct lookup.
            TextSearch = searchText;

            var mapSpan = await GetSearchMapSpanAsync(searchText);
            if (mapSpan != null)
            {
                AutoCompleteSuggestionSelectedInteraction?.Raise(mapSpan);
            }
        }

        private bool BackButtonClicked()
        {
            if (IsAutoCompleteVisible)
            {
                IsAutoCompleteVisible = false;
                return true;
            }
            else if (PlacesViewModel.IsDetailPlaceSelected && PlacesViewModel?.PlaceCollectDateTimeList?.Count >= 2)
            {
                PlacesViewModel.SelectedPlaceCollectDateTime = null;
                return true;
            }
            else if (SelectedPlace != null)
            {
                SelectedPlace = null;
                LowerDetailsPlacePanel?.Raise();
                return true;
            }

            return false;
        }

        void FilteredPlaceListCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(ResultsNumberString));
        }

        private async Task SelectAutoCompleteSuggestion(GeoCodingSuggestion geoCodingSuggestion)
        {
            // A suggestion without a position falls back to the default Position.
            var mapSpan = await _placeService.GetMapSquare(geoCodingSuggestion.Position.GetValueOrDefault(), MapHeight, MapWidth, geoCodingSuggestion.City, geoCodingSuggestion.ZipCode);

            IsAutoCompleteVisible = false;
            // The field is written directly and then notified, which skips the setter's side
            // effects of reopening the suggestions and reloading them.
            _textSearch = geoCodingSuggestion.Label;
            NotifyPropertyChanged(nameof(TextSearch));

            if (mapSpan != null)
            {
                await SetSelectedPlace(null);
                AutoCompleteSuggestionSelectedInteraction?.Raise(mapSpan);
            }
        }

        private async Task SearchTextAsync()
        {
            IsBusy = true;
            IsAutoCompleteNoResultVisible = false;
            // With no text argument, the first suggestion already loaded is used.
            var mapSpan = await GetSearchMapSpanAsync();
            if (mapSpan != null)
            {
                await SetSelectedPlace(null);
                AutoCompleteSuggestionSelectedInteraction?.Raise(mapSpan);
                LowerDetailsPlacePanel.Raise();
            }
            else
            {
                IsAutoCompleteNoResultVisible = true;
            }
            IsBusy = false;
        }

        private async Task<MapSpan> GetSearchMapSpanAsync(string textSearch = null)
        {

            // Without an argument, the loaded suggestions are used; with a text, a fresh lookup is
            // made. Only the first suggestion counts, so if it has no position the result is null
            // even when later suggestions have one.
            IEnumerable<GeoCodingSuggestion> suggestions = AutoCompleteSuggestions;

            if (!string.IsNullOrEmpty(textSearch))
            {
                suggestions = await _placeService.SuggestAutoComplete(textSearch, UserPosition.ToPoint());
            }

            var geoCodingSuggestion = suggestions?.FirstOrDefault();

            if (geoCodingSuggestion?.Position != null)
            {
                var city = geoCodingSuggestion?.City;
                var mapSpan = await _placeService.GetMapSquare(geoCodingSuggestion.Position.Value, MapHeight, MapWidth, geoCodingSuggestion?.City, geoCodingSuggestion?.ZipCode);

                // Goes through the setter, so a non-empty city reopens the suggestions and starts
                // a new suggestion load for it.
                TextSearch = city;

                return mapSpan;
            }

            return null;
        }

        #endregion


    }
}
