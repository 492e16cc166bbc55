/*
 * Hosts a map with a draggable panel of places below it, and keeps both in step with the view
 * model. Map moves made by the user raise VisibleRegion changes that become zone searches on the
 * view model. Moves requested through the interactions set a flag, so a single CameraMoved
 * callback refreshes the points instead. When the visible radius is too large, the pins are
 * cleared and a zoom message is shown. The view model's UpdateList event feeds a snapshot of the
 * filtered places back as custom pins. A shared pan recognizer moves the panel's TranslationY
 * between _maxSize (open) and _minSize (collapsed), and the panel snaps to one end when a gesture
 * ends.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Controls.GestureRecognizers;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using Rg.Plugins.Popup.Animations;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
using Xamarin.Forms.Xaml;


namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapView : ViewBase<Quasarel.AppDonneur.Core.ViewModels.MapViewModel, RootViewControl>
    {
        #region Constants

        /// <summary>
        /// Duration passed to TranslateTo for every panel slide; AnimateListOfPlaceAsync waits the
        /// same 300 ms.
        /// </summary>
        private const uint LIST_PLACE_ANIM_TIME_MS = 300;
		private const uint SEARCH_AUTOCOMPLETE_ANIM_TIME_MS = 500;
        /// <summary>
        /// Used in OnSizeAllocated for both _mapOverlayOpacityTrigger and
        /// _magneticEffectTriggerDown.
        /// </summary>
        const double MAP_OVERLAY_TRIGGER_RATIO = 0.8;
        const double MAGNETIC_EFFECT_TRIGGER_RATIO_UP = 0.2;
        const double MAGNETIC_EFFECT_TRIGGER_RATIO_DOWN = 0.8;

        #endregion Constants

        #region Fields

        private readonly PanGestureRecognizer _panGesture = new PanGestureRecognizer();
        private double _minHeightOfContainer;
        private double _maxHeightOfContainer;        
        /// <summary>
        /// Starts negative so that the first OnSizeAllocated call always computes the panel
        /// geometry.
        /// </summary>
        private double _lastHeight = -1;
        private Zone _lastZone = null;
        private double _transY;
        private bool _isOut = false;
        /// <summary>
        /// TranslationY of the collapsed panel, the largest value the panel may take; the smallest
        /// is _maxSize, the open position.
        /// </summary>
        private double _minSize;
        private double _maxSize;
        /// <summary>
        /// Halfway point that OpenOrCollapseListOfPlaces uses to decide which way to go.
        /// </summary>
        private double _middleSize;
        private double _slideField;
        private double _mapOverlayOpacityTrigger;
        private double _magneticEffectTriggerUp;
        private double _magneticEffectTriggerDown;
        private CancellationTokenSource _throttleCts = new CancellationTokenSource();
        /// <summary>
        /// Last cumulative pan TotalY seen; on iOS, MoveContainerListOfPlace subtracts it to get
        /// the step since the previous event.
        /// </summary>
        private double _lastTotalY = 0;
        private double _searchAutoCompleteInitialTranslationY = 0;
        private bool _isAnimatingListOfPlaces;
        private bool _searchAutoCompleteTranslationYInitialized;
        private bool _isAutoCompleteVisible = false;
		/// <summary>
		/// True between CenterMapOnPosition and its CameraMoved callback, so Map_PropertyChanged
		/// ignores region changes that the code itself caused.
		/// </summary>
		private bool _isMapProgrmaticallyMoving = false;
        private bool _isPanGestureInitialized = false;
        /// <summary>
        /// Sum of the TotalY values from Running events; only its sign is read, to learn the drag
        /// direction, and it is reset after each snap.
        /// </summary>
        private double _currentTotalY = 0;
        private bool _canUpdateClusters = true;
        private IInteraction _centerOnUserPositionRequest;
        private IInteraction _zoneSearchRequest;
        private IInteraction<bool> _isAutoCompleteVisibleChanged;
        private IInteraction<Position> _centerOnPositionRequest;
        private IInteraction _lowerDetailsPlacePanel;
        private IInteraction _placeUnselected;
        private IInteraction<MapSpan> _autoCompleteSuggestionSelected;
        private IInteraction<MapSpan> _moveToMapSpanRequest;

        #endregion Fields

        #region Constructors

        public MapView()
        {
            Page.SetUseSafeArea(On<iOS>(), true);
            InitializeComponent();
            containerListOfPlace.HeightRequest = Height;
        }

        #endregion Constructors

        #region Properties

        public IInteraction CenterOnUserPositionRequest
        {
            get => _centerOnUserPositionRequest;
            // Passes the backing field, the matching view-model member, the new value and its
            // handler to the base SetInteraction.
            set => SetInteraction(ref _centerOnUserPositionRequest, vm => vm.CenterOnUserPositionRequest, value, OnCenterOnUserPositionRequested);
        }

        public IInteraction<Position> CenterOnPositionRequest
        {
            get => _centerOnPositionRequest;
            set => SetInteraction(ref _centerOnPositionRequest, vm => vm.CenterOnPositionRequest, value, OnCenterOnPositionRequested);
        }

        public IInteraction ZoneSearchRequest
        {
            get => _zoneSearchRequest;
            set => SetInteraction(ref _zoneSearchRequest, vm => vm.ZoneSearchRequest, value, OnZoneSearchRequested);
        }

        public IInteraction LowerDetailsPlacePanel
        {
            get => _lowerDetailsPlacePanel;
            set => SetInteraction(ref _lowerDetailsPlacePanel, vm => vm.LowerDetailsPlacePanel, value, OnLowerDetailsPlacePanelRequested);
        }

        public IInteraction<MapSpan> MoveToMapSpanRequest
        {
            get => _moveToMapSpanRequest;
            set => SetInteraction(ref _moveToMapSpanRequest, vm => vm.MoveToMapSpanRequest, value, OnMoveToMapSpanRequested);
        }

        private void OnMoveToMapSpanRequested(object sender, ValueEventArgs<MapSpan> e)
        {
            CenterMapOnPosition(e.Value);
        }

        private async void OnZoneSearchRequested(object sender, EventArgs e)
        {
            await UpdatePointsFromMapVisibleRegion();
        }

        public Command OpenMenu
        {
            // Each read builds a new Command that toggles the panel.
            get => new Command(() => OpenOrCollapseListOfPlaces());
        }

        #endregion Properties

        #region ViewModel

        /// <summary>
        /// Creates fresh interactions each time a view model is attached. The last three have no
        /// public property and go straight to SetInteraction with their handlers.
        /// </summary>
        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();

            MoveToMapSpanRequest = new Interaction<MapSpan>();
            CenterOnUserPositionRequest = new Interaction();
            CenterOnPositionRequest = new Interaction<Position>();
            ZoneSearchRequest = new Interaction();
            LowerDetailsPlacePanel = new Interaction();
            SetInteraction(ref _isAutoCompleteVisibleChanged, vm => vm.IsAutoCompleteVisibleChanged, new Interaction<bool>(), OnIsAutoCompleteVisibleChanged);
            SetInteraction(ref _placeUnselected, vm => vm.PlaceUnselectedInteraction, new Interaction(), OnPlaceUnselected);
            SetInteraction(ref _autoCompleteSuggestionSelected, vm => vm.AutoCompleteSuggestionSelectedInteraction, new Interaction<MapSpan>(), OnAutoCompleteSuggestionSelected);
        }

        #endregion ViewModel

        #region Event handling

        private async void ViewModel_UpdateList(object sender, Boolean isSearch)
        {
            // Copies the list, so the pins are built from a snapshot that later changes to
            // FilteredPlacesList cannot alter while the background task enumerates it. Clearing
            // the copy afterwards leaves the view model's list untouched.
            var listOfPlaceCopy = new List<PlacesGroup>(ViewModel.FilteredPlacesList);
            await UpdateClusteredPinsOnMap(listOfPlaceCopy, isSearch);
            listOfPlaceCopy.Clear();
        }

        private async Task UpdateClusteredPinsOnMap(List<PlacesGroup> listOfPlaceCopy, bool isSearch)
        {

            // A non-empty result clears any pending map message, such as the zoom prompt.
            if (_canUpdateClusters && listOfPlaceCopy!=null)
            {
                if (listOfPlaceCopy.Any())
                {
                    ViewModel.MapMessage = null;
                }
                await UpdateClusteredPinsOnMap(listOfPlaceCopy);
            }
        }

        private async Task UpdateClusteredPinsOnMap(List<PlacesGroup> listOfPlaceCopy)
        {
          
                if(listOfPlaceCopy!=null && map != null)
                {
                    // An empty list always passes, which is how UpdatePointsFromMapVisibleRegion
                    // wipes the pins. A non-empty list is dropped while the visible radius still
                    // requires zooming. GetMustZoom also refreshes the _mustZoom flag here.
                    if( !GetMustZoom() || !listOfPlaceCopy.Any() )
                    await Task.Run(() =>
                    {
                       
                        // Pin building and SetCustomPins run inside Task.Run rather than on the
                        // caller's thread.
                        var pins = listOfPlaceCopy.Select(lop => lop.GetPin()).ToList();
                        map.SetCustomPins(pins);
                    });
                }   
            
        }

        private async void OnCallRequested(object sender, EventArgs eventArgs)
        {
            await UserPosition(true);
            await CenterMapOnUser();
        }

        private async void OnCenterOnUserPositionRequested(object sender, EventArgs eventArgs)
        {
            await UserPosition(true);
            await CenterMapOnUser();
        }

        private void OnCenterOnPositionRequested(object sender, ValueEventArgs<Position> eventArgs)
        {
            // Frames the requested point with a fixed 2 km radius span.
            CenterMapOnPosition(new Position(eventArgs.Value.Latitude, eventArgs.Value.Longitude), Distance.FromKilometers(2));
        }



        #endregion Event handling

        #region Method override

        protected override async void OnAppearing()
        {
            base.OnAppearing();
       
            // Subscriptions here are undone in OnDisappearing. The -= there works with a new
            // delegate because delegates compare equal when target and method match.
            ViewModel.UpdateList += new EventHandler<Boolean>(ViewModel_UpdateList);
            map.PropertyChanged += Map_PropertyChanged;
            ViewAllPlaceDragToSlideContainer.GestureRecognizers.Add(new TapGestureRecognizer() { Command = OpenMenu });
            viewSliderIndicator.GestureRecognizers.Add(new TapGestureRecognizer() { Command = OpenMenu });
            viewPanOverlay.GestureRecognizers.Add(new TapGestureRecognizer() { Command = OpenMenu });
            // Guarded by a flag, so the pan recognizer is attached only once even when the page
            // appears again.
            InitializePanGesture();

            await UserPosition(true);
        }
      

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // EventSubscriptions is cleared before unsubscribing; the saved location is then taken
            // from the last visible region.
            EventSubscriptions.Clear();
            ViewModel.UpdateList -= new EventHandler<Boolean>(ViewModel_UpdateList);
            map.PropertyChanged -= Map_PropertyChanged;

            if (map.VisibleRegion != null)
            {
                _lastZone = GetZone();
                await ViewModel.SaveLocationAsync();
            }

            if (ViewModel.IsAutoCompleteVisible)
            {
                ViewModel.IsAutoCompleteVisible = false;
            }

            // With false, UserPosition hides the user dot without querying location permission.
            await UserPosition(false);
        }

        /// <summary>
        /// Builds a search rectangle around the visible region's center, using half-extents of
        /// LatitudeDegrees and LongitudeDegrees divided by 1.75. That makes the zone about 1.14
        /// times the visible span in each direction. Example: center (48.0, 2.0), 0.35 by 0.7
        /// degrees gives offsets 0.2 and 0.4, so NO = (48.2, 1.6), NE = (48.2, 2.4), SE = (47.8,
        /// 2.4), SO = (47.8, 1.6). With no map or region, the Zone comes back with its corners
        /// unset.
        /// </summary>
        private Zone GetZone()
        {
            Zone zone = new Zone();

            if (map!=null && map.VisibleRegion != null)
            {
                double latitude = (map.VisibleRegion.LatitudeDegrees / 1.75);
                double longitude = (map.VisibleRegion.LongitudeDegrees / 1.75);
                zone.NO = new Entities.Point(map.VisibleRegion.Center.Latitude + latitude, map.VisibleRegion.Center.Longitude - longitude);
                zone.SE = new Entities.Point(map.VisibleRegion.Center.Latitude - latitude, map.VisibleRegion.Center.Longitude + longitude);
                zone.NE = new Entities.Point(map.VisibleRegion.Center.Latitude + latitude, map.VisibleRegion.Center.Longitude + longitude);
                zone.SO = new Entities.Point(map.VisibleRegion.Center.Latitude - latitude, map.VisibleRegion.Center.Longitude - longitude);
            }

            return zone;
        }

        private async void Map_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
			// Only user-driven region changes after the view model finished its post-navigation
			// setup start a search; programmatic moves are refreshed by
			// Map_CameraMovedProgramatically instead.
			if (e.PropertyName.Equals("VisibleRegion") && !_isMapProgrmaticallyMoving && ViewModel.IsInitializedAfterNavigation)
            {
                await UpdatePointsFromMapVisibleRegion();
            }
        }

        /// <summary>
        /// Either asks the view model to search the current zone or, when too zoomed out, clears
        /// the places, empties the pins and shows a message asking the user to zoom in. Nothing
        /// happens before the map has a visible region.
        /// </summary>
        private async Task UpdatePointsFromMapVisibleRegion()
        {
            if (map.VisibleRegion != null)
            {
                if (GetMustZoom() == false)
                {
                    ViewModel.MapMessage = null;
                    ViewModel.RequestSearchInZone(GetZone());
                }
                else
                {
                    //retire les points de la mapp    
                    ViewModel.AllPlacesList.Clear();
                    _isOut = true;
                    await UpdateClusteredPinsOnMap(new List<PlacesGroup>());
                    ViewModel.MapMessage = Quasarel.AppDonneur.Core.Resources.Labels.ZoomToSeeResults;
                }
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            

            // Geometry is rebuilt only on the first call or when the height shrinks, so a later
            // larger height keeps the earlier values. Example for a height of 800: the minimum
            // container height is max(120, 125) = 125, _minSize = 800 - 125 - 70 = 605, _maxSize =
            // 70, _middleSize = 337.5 and _slideField = 535. The overlay trigger is 535 - 428 + 70
            // = 177, the up trigger is 535 - 107 + 70 = 498, and the down trigger is 177.
            if (_lastHeight > height || _lastHeight < 0)
            {
                _lastHeight = height;

                _maxHeightOfContainer = height - 160;
                _minHeightOfContainer = Math.Max(height * 0.15, 125);

                // Reads the page's Height property rather than the height argument that the other
                // values use.
                _minSize = Height - _minHeightOfContainer - 70;
                _maxSize = 70;
                _middleSize = (_minSize + _maxSize) / 2;
                _slideField = _minSize - _maxSize;
                _mapOverlayOpacityTrigger = _slideField - (_slideField * MAP_OVERLAY_TRIGGER_RATIO) + _maxSize;
                _magneticEffectTriggerUp = _slideField - (_slideField * MAGNETIC_EFFECT_TRIGGER_RATIO_UP) + _maxSize;
                _magneticEffectTriggerDown = _slideField - (_slideField * MAP_OVERLAY_TRIGGER_RATIO) + _maxSize;
                InitListOfPlacePane();
                // Example: a height of 800 gives _maxHeightOfContainer 640, so the scroll list
                // requests 704.
                scrollList.HeightRequest = _maxHeightOfContainer * 1.1;
            }
        }

		/// <summary>
		/// Two radii give hysteresis: zooming is demanded above 20000 km and stays demanded until
		/// the radius falls to 18000 km, so the state does not flicker near the limit.
		/// </summary>
		const int MAX_RADIUS_KM_UP = 20000;
		const int MAX_RADIUS_KM_DOWN = 18000;

		private bool _mustZoom = false;

		MapSpan _oldMapSpan = null;
        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedPlacesGroup = e.SelectedItem as PlacesGroup;
            map.SelectedItem = selectedPlacesGroup;
        }

        #endregion Method override

        #region Methods

        public async Task UserPosition(bool show)
        {
            // Short-circuits, so the permission check runs only when the user location should be
            // shown.
            map.IsShowingUser = show && await ViewModel.IsLocationPermmissionGranted();
        }

        private void Map_CameraMovedAfterSelection(object sender, EventArgs e)
        {
            map.CameraMoved -= Map_CameraMovedAfterSelection;
			// Example: with _minSize 605 and _maxSize 70, the panel animates to 675 / 1.6 ≈ 421.9,
			// part-way between open and closed.
			AnimateListOfPlace(((_minSize + _maxSize)/1.6));
        }

        private void DetailsHeaderClicked(object sender, EventArgs e)
        {
            OpenOrCollapseListOfPlaces();
        }

        private async void DetailsHeaderPanUpdated(object sender, ResetPanUpdatedEventArgs e)
        {
            await CheckContainerPullOutGesture(e);
        }

        private async Task CenterMapOnUser()
        {
			CenterMapOnPosition(await ViewModel.GetUserPositionMapSquare());
        }

        #endregion Methods

        #region Move Map

		private MapSpan CenterMapOnPosition(Position position, Distance distance)
		{
			MapSpan mapSpan = MapSpan.FromCenterAndRadius(position, distance);
			return CenterMapOnPosition(mapSpan);
		}

		/// <summary>
		/// The flag and the CameraMoved subscription must be set before MoveToRegion, so the
		/// VisibleRegion changes of this move are skipped by Map_PropertyChanged. The span is also
		/// stored on the view model as its current span.
		/// </summary>
		private MapSpan CenterMapOnPosition(MapSpan mapSpan)
		{
			_isMapProgrmaticallyMoving = true;
			map.CameraMoved += Map_CameraMovedProgramatically;
			map.MoveToRegion(mapSpan);
        	ViewModel.CurrentMapSpan = mapSpan;
			return mapSpan;
		}

		/// <summary>
		/// Refreshes points once for the finished programmatic move, then re-enables user-driven
		/// refreshes and detaches itself.
		/// </summary>
		private async void Map_CameraMovedProgramatically(object sender, EventArgs e)
		{
			await UpdatePointsFromMapVisibleRegion();
			_isMapProgrmaticallyMoving = false;
			map.CameraMoved -= Map_CameraMovedProgramatically;
        }

		/// <summary>
		/// Recomputes the flag from the visible radius and keeps the previous value when there is
		/// no region yet. Example: false at 19000 km stays false; 21000 km sets it true; a return
		/// to 19000 km keeps it true, and only 18000 km or less clears it.
		/// </summary>
		private bool GetMustZoom()
        {
            if (map.VisibleRegion != null)
            {
                var currentKM = map.VisibleRegion.Radius.Kilometers;

                if ((currentKM <= MAX_RADIUS_KM_UP && !_mustZoom) || (currentKM <= MAX_RADIUS_KM_DOWN && _mustZoom))
                    _mustZoom = false;
                else
                    _mustZoom = true;
            }
            return _mustZoom;
        }

		#endregion Move Map

		#region List Of Place Animation

		private void InitializePanGesture()
        {
            if (!_isPanGestureInitialized)
            {
                // One recognizer instance is shared by the four views, so dragging any of them
                // moves the same panel.
                var panGesture = new ResetPanGestureRecognizer();

                panGesture.PanUpdated += async (object s, ResetPanUpdatedEventArgs e) =>
                {
                    await CheckContainerPullOutGesture(e);
                };

                viewSliderIndicator.GestureRecognizers.Add(panGesture);
                ViewAllPlaceDragToSlideContainer.GestureRecognizers.Add(panGesture);
                ViewDetailsPlace.GestureRecognizers.Add(panGesture);
                viewPanOverlay.GestureRecognizers.Add(panGesture);

                _isPanGestureInitialized = true;
            }
        }

        private async Task CheckContainerPullOutGesture(ResetPanUpdatedEventArgs e)
        {
            // Events that are not marked as the main gesture are ignored.
            if (!e.IsMainGesture)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // On Android the first event already moves the panel. On other platforms it
                    // only records the starting TotalY, so that the next iOS step is measured from
                    // there.
                    if (Device.RuntimePlatform == "Android")
                    {
                        MoveContainerListOfPlace(e);
                    }
                    else
                    {
                        _lastTotalY = e.TotalY;
                    }
                    break;
                case GestureStatus.Running:
                    MoveContainerListOfPlace(e);
                    _currentTotalY += e.TotalY;
                    break;
                case GestureStatus.Completed:
                    // Both end states snap the panel, so an interrupted drag also leaves it at an
                    // end position.
                    _transY = containerListOfPlace.TranslationY;
                    await ApplyMagneticEffectIfNecessary();
                    break;
                case GestureStatus.Canceled:
                    _transY = containerListOfPlace.TranslationY;
                    await ApplyMagneticEffectIfNecessary();
                    break;
            }
        }

        private void MoveContainerListOfPlace(ResetPanUpdatedEventArgs e)
        {
            // Events with no movement are skipped, so they do not reset _lastTotalY.
            if (e.TotalX == 0 && e.TotalY == 0)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                // While a snap animation runs, drags are ignored so they do not fight TranslateTo.
                if (!_isAnimatingListOfPlaces)
                {
                    double nextPosition = 0;

                    if (Device.RuntimePlatform == "Android")
                    {
                        // Android treats TotalY as the step to add; iOS adds only the change since
                        // the previous event. On any other platform, nextPosition stays 0 and the
                        // clamp puts the panel at _maxSize.
                        nextPosition = containerListOfPlace.TranslationY + e.TotalY;
                    }
                    else if (Device.RuntimePlatform == "iOS")
                    {
                        // Example: TranslationY 400, previous TotalY 10 and current TotalY 40 give
                        // 430.
                        nextPosition = containerListOfPlace.TranslationY + (e.TotalY - _lastTotalY);
                    }

                    _lastTotalY = e.TotalY;
                    // Clamps between the open position (_maxSize) and the collapsed one
                    // (_minSize).
                    containerListOfPlace.TranslationY = Math.Max(_maxSize, Math.Min(_minSize, nextPosition));
                    SetMapOverlayOpacity(containerListOfPlace.TranslationY, false);
                }
            });
        }

        private void InitListOfPlacePane()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Starts the panel collapsed and gives the map the same height.
                map.HeightRequest = containerListOfPlace.TranslationY = _minSize;
            });
        }

        public void OpenOrCollapseListOfPlaces()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                double position = containerListOfPlace.TranslationY;
                // A panel above the midpoint is collapsed and one below it is opened. Example:
                // with midpoint 337.5, a position of 200 animates to 605.
                double finalPosition = position < _middleSize ? _minSize : _maxSize;
                AnimateListOfPlace(finalPosition);

            });
        }

        /// <summary>
        /// The up trigger lies below the down trigger on screen: about 498 against 177 for a height
        /// of 800. Together they cover every position, so a released panel always snaps to one end.
        /// Between the two triggers, the drag direction decides: up opens and down collapses. With
        /// no recorded direction, the third branch opens it.
        /// </summary>
        private  async Task ApplyMagneticEffectIfNecessary()
        {
            var panelTranslationY = containerListOfPlace.TranslationY;

            if (panelTranslationY <= _magneticEffectTriggerUp && _currentTotalY < 0)
            {
                await AnimateListOfPlaceAsync(_maxSize);
            }
            else if (panelTranslationY >= _magneticEffectTriggerDown && _currentTotalY > 0)
            {
                await AnimateListOfPlaceAsync(_minSize);
            }
            else if (panelTranslationY <= _magneticEffectTriggerUp)
            {
                await AnimateListOfPlaceAsync(_maxSize);
            }
            else if (panelTranslationY >= _magneticEffectTriggerDown)
            {
                await AnimateListOfPlaceAsync(_minSize);
            }

            _currentTotalY = 0;
        }

        private void AnimateListOfPlace(double finalPosition)
        {
            containerListOfPlace.TranslateTo(0, finalPosition, LIST_PLACE_ANIM_TIME_MS, LIST_PLACE_ANIM_EASING);
            SetMapOverlayOpacity(finalPosition, true);

            // The pan overlay is hidden only when the panel is fully open, and shown in every
            // other position.
            if (finalPosition <= _maxSize)
            {
                viewPanOverlay.IsVisible = false;
            }
            else
            {
                viewPanOverlay.IsVisible = true;
            }
        }

        private async Task AnimateListOfPlaceAsync(double finalPosition)
        {
            // The flag blocks MoveContainerListOfPlace for the 300 ms the animation lasts, because
            // TranslateTo itself is not awaited.
            _isAnimatingListOfPlaces = true;
            AnimateListOfPlace(finalPosition);
            await Task.Delay(300); //magic number here :D
            _isAnimatingListOfPlaces = false;
        }

        #endregion List Of Place Animation
    }
}
