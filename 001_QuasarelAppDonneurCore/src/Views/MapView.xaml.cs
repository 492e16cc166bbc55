/*
 * Builds, in code, a map screen with a full-screen map, a sliding white panel that shows either a
 * list of places or one place's details, a tinted overlay over the map, a busy indicator and a
 * search row whose autocomplete sheet slides up from below. InitializeComponent creates the
 * element tree, binds it to view model properties and wires control events to the handlers here.
 * Selecting a pin passes the place to the view model and recenters the map, saving the previous
 * region so that unselecting can move back to it. The autocomplete sheet slides in or out from a
 * bool change handler, and a private flag stops overlapping show or hide runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Converters;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using TranslateExtension = Dorbetor.Prileno.Framework.Xamarin.Extensions.TranslateExtension;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class MapView : ViewBase<MapViewModel, RootViewControl>
    {
        /// <summary>
        /// Maps the panel's TranslationY linearly onto overlay opacity, from 0 at the trigger
        /// offset to 1 at _maxSize. For example, with trigger 300 and max 100, a translation of 200
        /// gives -200/200 + 300/200 = 0.5.
        /// </summary>
        private void SetMapOverlayOpacity(double panelTranslationY, bool animate)
        {
            double newOpacity;

            // A smaller TranslationY means the panel sits higher, so the overlay shows only once
            // the panel reaches the trigger.
            if (panelTranslationY <= _mapOverlayOpacityTrigger)
            {
                this.MapOverlay.IsVisible = true;
                newOpacity = (-1 / (_mapOverlayOpacityTrigger - _maxSize)) * panelTranslationY + _mapOverlayOpacityTrigger / (_mapOverlayOpacityTrigger - _maxSize);
            }
            else if (this.MapOverlay.IsVisible)
            {
                newOpacity = 0;
                this.MapOverlay.IsVisible = false;
            }
            else
            {
                // The overlay is already hidden, so the current opacity is kept and the animate or
                // set step below changes nothing.
                newOpacity = this.MapOverlay.Opacity;
            }

            if (animate)
            {
                // Uses the list panel's animation duration so the fade keeps pace with the panel
                // movement.
                this.MapOverlay.FadeTo(newOpacity, LIST_PLACE_ANIM_TIME_MS);
            }
            else
            {
                this.MapOverlay.Opacity = newOpacity;
            }
        }

        private async Task ShowSearchAutoComplete()
        {
            // Since we may have multiple consecutive taps, we first make sure
            // there's no non-visible animation running (meaning there's already a show animation running)
            if (!_isAutoCompleteVisible)
            {
                App.Container.Resolve<IAnalyticsService>().LogEvent("Clic carte recherche", null);

                // The flag is set before the first await, so a second call during the delay or the
                // slide returns at once.
                _isAutoCompleteVisible = true;

                await Task.Delay(100);

                // Y 0 brings the sheet up from the hidden offset, which is its own height as
                // recorded in SearchAutoCompleteGrid_SizeChanged.
                await SearchAutoCompleteGrid.TranslateTo(0, 0, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);

                SearchBar.IsCancelVisible = true;
            }
        }

        private async Task HideSearchAutoComplete()
        {
            // Since we may have multiple consecutive taps, we first make sure
            // there's no visible animation running (meaning there's already a hide animation running)
            if (_isAutoCompleteVisible)
            {
                // Cleared before any await, so repeated hide calls cannot start a second slide.
                _isAutoCompleteVisible = false;

                SearchBar.Unfocus();
                AutoCompleteListView.SelectedItem = null;
                SearchBar.IsCancelVisible = false;

                // Recomputes the overlay from the panel's current position without fading, before
                // the sheet slides back down.
                SetMapOverlayOpacity(this.containerListOfPlace.TranslationY, animate: false);
                
                await SearchAutoCompleteGrid.TranslateTo(0, _searchAutoCompleteInitialTranslationY, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);
            }
        }

        private async void Map_OnPinSelected(object sender, CustomPinSelectedEventArgs ev)
        {
            // Clustered pins and pins whose context is not a PlacesGroup are ignored.
            if(ev?.Pin != null && !ev.Pin.IsClustered)
            {
                if (ev.Pin.BindingContext is PlacesGroup place)
                {
                    // Analytics
                    App.Container.Resolve<IAnalyticsService>().LogEvent("Sélection Collecte", new Dictionary<string, string>()
                    {
                        { "Source", ev.IsProgramatical ? "Liste" : "Carte" },
                        { "Region", place.RegionName },
                        { "Type Collecte", place.IsFixed ? "MDD" : "Collecte Mobile" }
                    });

                    // Set mode to hide buttons
                    await this.ViewModel.SetSelectedPlace(place);

                    // Save current map position
                    var newMapSpan = MapSpan.FromCenterAndRadius(place.GetPosition(), CENTERING_DISTANCE);

                    // Check if already near
                    if (newMapSpan.IsNear(this.map.VisibleRegion))
                    {
                        // If the target region is already near the visible one, no camera move
                        // needs to happen, so the post-move handler is called directly.
                        Map_CameraMovedAfterSelection(this.map, System.EventArgs.Empty);
                    }
                    else
                    {
                        // The old region is saved only when the map really moves, so unselecting
                        // restores a position only in that case.
                        _oldMapSpan = this.map.VisibleRegion;

                        // Zoom sur la position
                        this.map.CameraMoved += Map_CameraMovedAfterSelection;

                        this.CenterMapOnPosition(newMapSpan);
                    }
                }
            }
        }
        
        private async void Map_OnPinUnselected(object sender, System.EventArgs e)
        {
            await this.ViewModel.SetSelectedPlace(null);
            
            this.listOfPlace.SelectedItem = null;
            
            // Restore Old position
            if (_oldMapSpan != null)
            {
                // Clearing _oldMapSpan after the move means a second unselect leaves the camera
                // where it is.
                this.map.CameraMoved += Map_CameraMovedAfterSelection;
                
                CenterMapOnPosition(_oldMapSpan);

                _oldMapSpan = null;
            }
        }
        
        private void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            this.ViewModel.IsAutoCompleteVisible = true;
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            // With null or empty suggestions, losing focus does not hide the sheet.
            if (this.ViewModel.AutoCompleteSuggestions != null
                && this.ViewModel.AutoCompleteSuggestions.Any())
            {
                this.ViewModel.IsAutoCompleteVisible = false;
            }
        }
        
        private void SearchAutoCompleteGrid_SizeChanged(object sender, System.EventArgs e)
        {
            if (sender is Grid grid && !_searchAutoCompleteTranslationYInitialized)
            {
                // Runs once: the first measured height becomes the hidden offset and the sheet is
                // pushed fully below its row. Later resizes do not change the offset.
                _searchAutoCompleteInitialTranslationY = grid.Height;
                grid.TranslationY = _searchAutoCompleteInitialTranslationY;
                _searchAutoCompleteTranslationYInitialized = true;
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void OnAutoCompleteSuggestionSelected(object sender, ValueEventArgs<MapSpan> e)
        {
            // The keyboard is dismissed even when the suggestion has no span. In that case the map
            // stays where it is.
            this.SearchBar.searchBar.Unfocus();

            if (e.Value != null)
            {
                CenterMapOnPosition(e.Value);
            }
        }

        private void OnLowerDetailsPlacePanelRequested(object sender, System.EventArgs e)
        {
            AnimateListOfPlace(_minSize);
        }

        /// <summary>
        /// Every camera movement cancels any zone search that is still running.
        /// </summary>
        private void Map_CameraMoving(object sender, System.EventArgs e)
        {
            // Stop previous request if not finished
            ViewModel.CancelRequestSearchInZone();
       }

        private async void OnIsAutoCompleteVisibleChanged(object sender, ValueEventArgs<bool> e)
        {
            if (e.Value)
            {
                await ShowSearchAutoComplete();
            }
            else
            {
                await HideSearchAutoComplete();
            }
        }

        private void OnPlaceUnselected(object sender, System.EventArgs e)
        {
            this.map.SelectedItem = null;
        }

        private void SearchBar_CancelButtonClicked(object sender, System.EventArgs e)
        {
            ViewModel.IsAutoCompleteVisible = false;
        }

        private MapView rootView;
        private Grid mainLayout;
        private CustomMap map;
        private Grid MapOverlay;
        private Frame containerListOfPlace;
        private ContentView viewSliderIndicator;
        private StackLayout ViewAllPlace;
        private Grid ViewAllPlaceDragToSlideContainer;
        private Label titleInformation;
        private Grid scrollList;
        private ListView listOfPlace;
        private BoxView viewDummyFooter;
        private Grid ViewDetailsPlace;
        private PlacesView viewPlaceDetails;
        private Grid viewPanOverlay;
        private Grid SearchAutoCompleteGrid;
        private ListView AutoCompleteListView;
        private CustomCancelSearchBar SearchBar;
        private FramedIconControl filter;
        private FramedIconControl BtCenter;

        /// <summary>
        /// Children are added in this order because later Grid children draw on top: map, message,
        /// overlay, place panel, autocomplete sheet, busy indicator, and finally the search row.
        /// Row 0 is 65 high for the search row, and the map spans both rows.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBoolean", new InverseBooleanConverter());
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            SetValue(HasNavigationBarProperty, true);

            rootView = this;

            mainLayout = new Grid { RowSpacing = 0 };
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            map = new CustomMap
            {
                AutomationId = "MapControl",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                MapType = MapType.Street,
                BackgroundColor = Color.White
            };
            Grid.SetRowSpan(map, 2);
            map.CameraMoving += Map_CameraMoving;
            map.OnPinSelected += Map_OnPinSelected;
            map.OnPinUnselected += Map_OnPinUnselected;
            map.SetBinding(CustomMap.ActualHeightProperty, "MapHeight", BindingMode.OneWayToSource);
            map.SetBinding(CustomMap.ActualWidthProperty, "MapWidth", BindingMode.OneWayToSource);
            mainLayout.Children.Add(map);

            var mapMessageGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            mapMessageGrid.SetBinding(VisualElement.IsVisibleProperty, "IsMapMessageVisible");
            Grid.SetRow(mapMessageGrid, 1);
            var mapMessageLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["DonorRed"],
                VerticalOptions = LayoutOptions.Center
            };
            mapMessageLabel.SetBinding(Label.TextProperty, "MapMessage");
            mapMessageGrid.Children.Add(new Frame
            {
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Content = mapMessageLabel
            });
            mainLayout.Children.Add(mapMessageGrid);

            MapOverlay = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["WhiteSmoke"],
                Opacity = 0,
                IsVisible = false
            };
            Grid.SetRowSpan(MapOverlay, 2);
            mainLayout.Children.Add(MapOverlay);

            containerListOfPlace = new Frame
            {
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(containerListOfPlace, 0);
            Grid.SetRowSpan(containerListOfPlace, 2);

            var listOfPlaceLayout = new Grid { RowSpacing = 0 };
            listOfPlaceLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            listOfPlaceLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            viewSliderIndicator = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = new BoxView
                {
                    CornerRadius = new CornerRadius(3),
                    HeightRequest = 6,
                    WidthRequest = 50,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = (Color)Application.Current.Resources["GreySeparator"]
                }
            };
            listOfPlaceLayout.Children.Add(viewSliderIndicator);

            ViewAllPlace = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };
            ViewAllPlace.SetBinding(VisualElement.IsVisibleProperty, "IsListOfPlaceVisible");
            Grid.SetRow(ViewAllPlace, 1);

            ViewAllPlaceDragToSlideContainer = new Grid
            {
                RowSpacing = 20,
                Padding = new Thickness(20, 0)
            };
            ViewAllPlaceDragToSlideContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ViewAllPlaceDragToSlideContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            ViewAllPlaceDragToSlideContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ViewAllPlaceDragToSlideContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var titleLayout = new StackLayout { Spacing = 5 };
            titleInformation = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 16,
                Text = "Les lieux de collectes autour de moi",
                Style = (Style)Application.Current.Resources["LabelNormalBoldMidnightBlue"],
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "labelPlaceList"
            };
            titleLayout.Children.Add(titleInformation);
            var resultsNumberLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                Style = (Style)Application.Current.Resources["LabelNormalMidnightBlue"],
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "labelPlaceList"
            };
            resultsNumberLabel.SetBinding(Label.TextProperty, "ResultsNumberString");
            titleLayout.Children.Add(resultsNumberLabel);
            ViewAllPlaceDragToSlideContainer.Children.Add(titleLayout);

            var titleSeparator = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["BoxViewSeparator"],
                Margin = new Thickness(-20, 0)
            };
            Grid.SetColumnSpan(titleSeparator, 2);
            Grid.SetRow(titleSeparator, 1);
            ViewAllPlaceDragToSlideContainer.Children.Add(titleSeparator);
            ViewAllPlace.Children.Add(ViewAllPlaceDragToSlideContainer);

            scrollList = new Grid { VerticalOptions = LayoutOptions.Fill };
            listOfPlace = new ListView
            {
                AutomationId = "ListOfPlaceControl",
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(new CollectItemTemplate().LoadDataTemplate)
            };
            listOfPlace.ItemSelected += OnItemSelected;
            listOfPlace.SetBinding(ListView.ItemsSourceProperty, "FilteredPlacesList");
            viewDummyFooter = new BoxView
            {
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = true
            };
            listOfPlace.Footer = viewDummyFooter;
            scrollList.Children.Add(listOfPlace);
            ViewAllPlace.Children.Add(scrollList);
            listOfPlaceLayout.Children.Add(ViewAllPlace);

            ViewDetailsPlace = new Grid { BackgroundColor = Color.White };
            ViewDetailsPlace.SetBinding(VisualElement.IsVisibleProperty, "IsDetailsPlaceVisible");
            Grid.SetRow(ViewDetailsPlace, 1);
            viewPlaceDetails = new PlacesView();
            viewPlaceDetails.TitleClicked += DetailsHeaderClicked;
            viewPlaceDetails.TitlePanUpdated += DetailsHeaderPanUpdated;
            viewPlaceDetails.SetBinding(BindingContextProperty, "PlacesViewModel");
            viewPlaceDetails.SetBinding(PlacesView.CloseClickCommandProperty, new Binding("BindingContext.ClosePlaceCommand", source: ViewDetailsPlace));
            ViewDetailsPlace.Children.Add(viewPlaceDetails);
            listOfPlaceLayout.Children.Add(ViewDetailsPlace);

            viewPanOverlay = new Grid
            {
                Margin = new Thickness(0, 60, 0, 0),
                BackgroundColor = new Color(0, 0, 0, 0)
            };
            Grid.SetRow(viewPanOverlay, 1);
            listOfPlaceLayout.Children.Add(viewPanOverlay);

            containerListOfPlace.Content = listOfPlaceLayout;
            mainLayout.Children.Add(containerListOfPlace);

            SearchAutoCompleteGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White
            };
            Grid.SetRowSpan(SearchAutoCompleteGrid, 2);
            SearchAutoCompleteGrid.SizeChanged += SearchAutoCompleteGrid_SizeChanged;
            SearchAutoCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            SearchAutoCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            AutoCompleteListView = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = CreateAutoCompleteSuggestionTemplate()
            };
            Grid.SetRow(AutoCompleteListView, 1);
            AutoCompleteListView.SetBinding(ListView.ItemsSourceProperty, "AutoCompleteSuggestions");
            SearchAutoCompleteGrid.Children.Add(AutoCompleteListView);

            var noResultFrame = new Frame
            {
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Content = new Label
                {
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = "NoResultForPlace" }).ProvideValue(null),
                    TextColor = (Color)Application.Current.Resources["DonorRed"],
                    VerticalOptions = LayoutOptions.Center
                }
            };
            Grid.SetRow(noResultFrame, 1);
            noResultFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAutoCompleteNoResultVisible");
            SearchAutoCompleteGrid.Children.Add(noResultFrame);

            var autoCompleteIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["DonorRed"],
                IsRunning = true,
                HeightRequest = 70,
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(autoCompleteIndicator, 2);
            autoCompleteIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingAutoComplete");
            SearchAutoCompleteGrid.Children.Add(autoCompleteIndicator);
            mainLayout.Children.Add(SearchAutoCompleteGrid);

            var busyIndicator = new BusyIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Grid.SetRowSpan(busyIndicator, 2);
            mainLayout.Children.Add(busyIndicator);

            var searchLayout = new Grid
            {
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(20, 10),
                ColumnSpacing = 15
            };
            Grid.SetRow(searchLayout, 0);
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            SearchBar = new CustomCancelSearchBar
            {
                HorizontalOptions = LayoutOptions.Fill,
                Placeholder = (string)((IMarkupExtension)new TranslateExtension { Text = "SearchPlace" }).ProvideValue(null),
                FontFamily = (string)Application.Current.Resources["QuasarelFont"],
                Margin = new Thickness(0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                PlaceholderColor = (Color)Application.Current.Resources["MidnightBlue"]
            };
            SearchBar.SetValue(CustomCancelSearchBar.FontSizeProperty, 14d);
            SearchBar.SetBinding(CustomCancelSearchBar.TextProperty, "TextSearch");
            SearchBar.SetBinding(CustomCancelSearchBar.SearchCommandProperty, "SearchCommand");
            SearchBar.SetBinding(CustomCancelSearchBar.IsCancelVisibleProperty, "IsAutoCompleteVisible");
            SearchBar.SearchBarFocused += SearchBar_Focused;
            SearchBar.SearchBarUnfocused += SearchBar_Unfocused;
            SearchBar.TextChanged += SearchBar_TextChanged;
            SearchBar.CancelButtonClicked += SearchBar_CancelButtonClicked;
            searchLayout.Children.Add(SearchBar);

            filter = new FramedIconControl
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 10,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(filter, 1);
            filter.SetValue(FramedIconControl.ImageHeightRequestProperty, 20d);
            filter.SetValue(FramedIconControl.ImageWidthRequestProperty, 20d);
            filter.SetValue(FramedIconControl.ImageSourceProperty, "ic_filter.png");
            filter.SetBinding(FramedIconControl.ClickedCommandProperty, "OpenFilter");
            searchLayout.Children.Add(filter);

            BtCenter = new FramedIconControl
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HeightRequest = 30,
                WidthRequest = 30,
                BorderColor = (Color)Application.Current.Resources["GreySeparator"],
                BackgroundColor = Color.White,
                CornerRadius = 10
            };
            BtCenter.SetBinding(FramedIconControl.ClickedCommandProperty, "CenterMapOnUserCommand");
            Grid.SetColumn(BtCenter, 2);
            BtCenter.SetValue(FramedIconControl.ImageSourceProperty, "ic_loc");
            BtCenter.SetValue(FramedIconControl.ImageHeightRequestProperty, 20d);
            BtCenter.SetValue(FramedIconControl.ImageWidthRequestProperty, 20d);
            searchLayout.Children.Add(BtCenter);
            mainLayout.Children.Add(searchLayout);

            SetValue(ContentProperty, mainLayout);
        }
    }
}
